/*
 * Runs between moves when the round goes on and chooses what this turn does. Spider spreading and
 * viral spreading come first, and if either starts, nothing else runs this turn. Otherwise only
 * the first matching step runs: an active element bottle, an active countdown add-moves item, an
 * active twice-hit box, a stunned boss action, or a normal boss action. When none of these
 * applies, it respawns magnets, spawns climbers, rotates cannons and prepares the move. Companion
 * targets are reset afterwards whenever the tutorial has ended.
 */
using System.Collections.Generic;

using strange.extensions.command.impl;
using Entitas;


namespace TorreDor
{
    public class PrepareNextMove : Command
    {
        [Inject]
        public IRound round { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public IRoundStats roundStats { get; set; }

        [Inject]
        public IViralSpread viralSpread { get; set; }

        [Inject]
        public RefillDropItemsSignal handleRefillDroppables { get; set; }

        [Inject]
        public HandleViralSpreadingSignal handleViralSpreading { get; set; }

        [Inject]
        public HandleSpiderSpreadingSignal handleSpiderSpreading { get; set; }

        [Inject]
        public FindPossibleMovesSignal findPossibleMoves { get; set; }

        [Inject]
        public CheckForViralSpreadingSignal checkForViralSpreading { get; set; }

        [Inject]
        public IGamePhases phases { get; set; }

        [Inject]
        public InitInputSignal initInput { get; set; }

        [Inject]
        public CreatePossibleMovesSignal createPossibleMoves { get; set; }

        [Inject]
        public HandleLossSignal handleLoss { get; set; }

        [Inject]
        public RespawnMagnetsSignal respawnMagnets { get; set; }

        [Inject]
        public HandleSpawnClimberSignal handleSpawnClimber { get; set; }

        [Inject]
        public IBoss boss { get; set; }

        [Inject]
        public MoveBossSignal moveBoss { get; set; }

        [Inject]
        public ActivateBossActionSignal activateBossAction { get; set; }

        [Inject]
        public ActivateBossStunnedActionSignal activateBossStunnedAction { get; set; }

        [Inject]
        public CheckCreatePossibleMovesSignal checkCreatePossibleMoves { get; set; }

        [Inject]
        public RotateCannonsSignal rotateCannons { get; set; }

        [Inject]
        public TurnEndSignal turnEndSignal { get; set; }

        [Inject]
        public ResetCompanionTargetsSignal resetCompanionTargets { get; set; }

        [Inject]
        public IItemHelper itemHelper { get; set; }

        [Inject]
        public ITutorial tutorial { get; set; }

        [Inject]
        public ActivateElementBottlePopSignal activateElementBottlePopSignal { get; set; }

        [Inject]
        public ActivateCountDownAddMovesSignal activateCountDownAddMovesSignal { get; set; }

        [Inject]
        public ActivateTwiceHitBoxSignal activateTwiceHitBoxSignal { get; set; }

        public override void Execute()
        {
            var spreadStarted = false;

            // The spider flag is cleared as soon as spreading is dispatched, so one set flag gives
            // one spread. The viral flag is not cleared here.
            if (IsSpiderSpreading())
            {
                handleSpiderSpreading.Dispatch();
                spreadStarted = true;
                viralSpread.isSpiderSpreading = false;
            }

            if (viralSpread.isSpreading)
            {
                handleViralSpreading.Dispatch();
                spreadStarted = true;
            }

            // These branches exclude each other. At most one item or boss action runs per call,
            // and regular move preparation runs only when none applies.
            if (!spreadStarted)
            {
                if (ShouldExecuteElementBottlePop())
                {
                    activateElementBottlePopSignal.Dispatch();
                }
                else if (ShouldExecuteCountDownAddMove())
                {
                    activateCountDownAddMovesSignal.Dispatch();
                }
                else if (ShouldExecuteTwiceHitBox())
                {
                    activateTwiceHitBoxSignal.Dispatch();
                }
                else if (ShouldExecuteBossStunnedAction())
                {
                    // Marked before dispatch. Both boss checks require executedAction to be false,
                    // so the boss does not act again until the flag is cleared. hitNumInStunned
                    // counts stunned actions.
                    boss.executedAction = true;
                    activateBossStunnedAction.Dispatch(0);
                    boss.hitNumInStunned++;
                }
                else if (ShouldExecuteBossAction())
                {
                    boss.executedAction = true;
                    // An empty pattern only marks the action as executed and leaves the index
                    // unchanged.
                    if (!string.IsNullOrEmpty(boss.currentBossData.pattern))
                    {
                        // Each pattern character is one turn's action. A to L dispatch action
                        // index 0 to 11, X dispatches -1, and M moves the boss. Any other
                        // character does nothing but still advances the index.
                        var currentAction = boss.currentBossData.pattern[boss.currentActionIndex];
                        if (currentAction >= 'A' && currentAction < 'M')
                        {
                            activateBossAction.Dispatch(currentAction - 'A');
                        }
                        else if (currentAction == 'X')
                        {
                            activateBossAction.Dispatch(-1);
                        }
                        else if (currentAction == 'M')
                        {
                            moveBoss.Dispatch();
                        }
                        // Wraps around. For example, with pattern ABM at index 2, the boss moves
                        // and the index returns to 0.
                        boss.currentActionIndex = (boss.currentActionIndex + 1) % boss.currentBossData.pattern.Length;
                    }

                }
                else
                {
                    respawnMagnets.Dispatch();
                    handleSpawnClimber.Dispatch();
                    rotateCannons.Dispatch();
                    PrepareMove();
                }
            }

            // Checked after every branch, spreading turns included.
            if (tutorial.IsTutorialEnd())
            {
                resetCompanionTargets.Dispatch();
            }
        }

        /// <summary>
        /// True only while the spider flag is set and some Covers cell holds a spider factory that
        /// has no cover constraint.
        /// </summary>
        private bool IsSpiderSpreading()
        {
            if (!viralSpread.isSpiderSpreading)
            {
                return false;
            }
            for (int i = 0; i < board.count; i++)
            {
                var item = board.GetItemAt(LayerId.Covers, i);
                if (item.HasComponent(CId.Factory) && !itemHelper.IsCoverConstrain(i) && item.GetComponent<FactoryType>(CId.Factory).type == FactoryType.SPIDER)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the normal action, a stunned action does not depend on the last action type or on
        /// the wake state.
        /// </summary>
        bool ShouldExecuteBossStunnedAction()
        {
            return (boss.currentBossData != null && !boss.executedAction
                && boss.isStunned);
        }

        /// <summary>
        /// Requires the last action to be a Command and the boss to be neither stunned nor already
        /// acted. The first time this holds for a sleeping boss, isWake is set and false is
        /// returned. That turn falls through to regular preparation, and the boss acts from its
        /// next qualifying turn.
        /// </summary>
        bool ShouldExecuteBossAction()
        {
            var shouldExecute = (boss.currentBossData != null 
                && round.lastActionType == ActionType.Command
                && !boss.executedAction && !boss.isStunned);
            if (shouldExecute && !boss.isWake)
            {
                boss.isWake = true;
                return false;
            }
            return shouldExecute;
        }

        /// <summary>
        /// Stops at the first element bottle on the Items layer whose component is active. The two
        /// checks below scan the same way for their own components.
        /// </summary>
        bool ShouldExecuteElementBottlePop()
        {
            for (int i = 0; i < board.count; i++)
            {
                var item = board.GetItemAt(LayerId.Items, i);
                if (item.HasComponent(CId.ElementBottle) &&
                    item.GetComponent<ElementBottleComponent>(CId.ElementBottle).active)
                {
                    return true;
                }
            }
            return false;
        }

        bool ShouldExecuteCountDownAddMove()
        {
            for (int i = 0; i < board.count; i++)
            {
                var item = board.GetItemAt(LayerId.Items, i);
                if (item.HasComponent(CId.CountDownAddMoves) &&
                    item.GetComponent<CountDownAddMoves>(CId.CountDownAddMoves).active)
                {
                    return true;
                }
            }
            return false;
        }

        bool ShouldExecuteTwiceHitBox()
        {
            for (int i = 0; i < board.count; i++)
            {
                var item = board.GetItemAt(LayerId.Items, i);
                if (item.HasComponent(CId.TwiceHitBox) &&
                    item.GetComponent<TwiceHitBox>(CId.TwiceHitBox).active)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Refills droppables first, so the move search runs on the refilled board.
        /// </summary>
        private void PrepareMove()
        {
            handleRefillDroppables.Dispatch();
            var possibleMoves = new List<PossibleMove>();
            findPossibleMoves.Dispatch(possibleMoves, board.allIndices, false);

            // History is recorded only while createPossibleMove is set. Creating moves below
            // clears it, so later turns stop recording.
            if(round.createPossibleMove)
                roundStats.possibleMovesHistory.Add(possibleMoves.Count);

            if (possibleMoves.Count == 0)
            {
                // Inside this branch the count is always 0, so amount is always 2 and
                // singleMovesCreated never grows here.
                var amount = possibleMoves.Count == 0 ? 2 : 1;

                var resultValue = new ReturnValue<int>();
                createPossibleMoves.Dispatch(amount, resultValue);

                round.createPossibleMove = false;

                if (amount == 1)
                    roundStats.singleMovesCreated += 1;
                else
                    roundStats.doubleMovesCreated += 1;

                // When moves were created, the game enters the RenderResultingBoard phase instead
                // of enabling input directly.
                if (resultValue.value == 0)
                {
                    handleLoss.Dispatch(LossReasonId.NoMovePossible);
                }
                else
                {
                    phases.Enter(PhaseType.RenderResultingBoard);
                }
            }
            else
            {
                // With moves available, the order is: check viral spreading, enable input, enter
                // TurnEndActions, then signal turn end.
                checkForViralSpreading.Dispatch();
                initInput.Dispatch();
                phases.Enter(PhaseType.TurnEndActions);
                turnEndSignal.Dispatch();
            }
        }
    }
}
