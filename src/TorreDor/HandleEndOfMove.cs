/*
 * Runs after each player move to decide whether the round is won, lost or goes on. Execute closes
 * the per-move colour tracking, resets the combo and asks the win check through a holder the
 * signal fills in. It then updates round stats, re-arms stone and countdown bombs, and branches in
 * HandleResult. A loss comes from running out of moves when new moves cannot be created or none
 * result, or from climbers at the top. Otherwise a cascade message may show and the next move is
 * prepared.
 */
using strange.extensions.command.impl;
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
    public class HandleEndOfMove : Command
    {
        [Inject]
        public CheckWinningConditionsSignal checkWinningConditions { get; set; }

        [Inject]
        public IRound round { get; set; }

        [Inject]
        public ILevel level { get; set; }

        [Inject]
        public ILocalizationService localizationService { get; set; }

        [Inject]
        public HandleWinSignal handleWin { get; set; }

        [Inject]
        public HandleLossSignal handleLoss { get; set; }

        [Inject]
        public PrepareNextMoveSignal prepareNextMove { get; set; }

        [Inject]
        public UpdateRoundStatsSignal updateRoundStats { get; set; }

        [Inject]
        public MoveEndCompanionSignal moveEndCompanion { get; set; }

        [Inject]
        public UpdateGameUISignal updateGameUI { get; set; }

        [Inject]
        public IOverlayText overlayText { get; set; }

        [Inject]
        public IBoss boss { get; set; }

        [Inject]
        public IClimber climber { get; set; }

        [Inject]
        public SetCompanionCharacterAnimationSignal setCompanionCharacterAnimation { get; set; }

        [Inject]
        public FindPossibleMovesSignal findPossibleMoves { get; set; }

        [Inject]
        public IBoard board { get; set; }

        [Inject]
        public CheckCreatePossibleMovesSignal checkCreatePossibleMoves { get; set; }

        [Inject]
        public CreatePossibleMovesSignal createPossibleMoves { get; set; }

        [Inject]
        public ComboSignal comboSignal { get; set; }

        [Inject]
        public IUIState uiState { get; set; }

        public override void Execute()
        {
            // Folds this move's colour counts into the per-move maximum before they are cleared
            // for the next move, so this order matters.
            uiState.victoryView.CaculateMaxColorsByOneMove();
            uiState.victoryView.ClearGetColorsByOneMove();
            comboSignal.Dispatch(-1);

            moveEndCompanion.Dispatch();
            // The win check reports its answer by writing into this holder rather than by
            // returning a value.
            var resultValue = new ReturnValue<bool>();
            checkWinningConditions.Dispatch(resultValue);
            var isGameWon = resultValue.value;

            updateRoundStats.Dispatch(isGameWon);

            // Always false here, so every !forceNextMove test in HandleResult passes.
            var forceNextMove = false;
            RestToActivateOnceOnHit();
            HandleResult(isGameWon, forceNextMove);
        }

        /// <summary>
        /// Gives every stone bomb and countdown bomb on the Items layer the ToActivateOnceOnHit
        /// component again before the next move.
        /// </summary>
        private void RestToActivateOnceOnHit()
        {
            var stones = board.FindItemsWithComponent(LayerId.Items, CId.StoneBomb);

            foreach (var stone in stones)
            {
                stone.EnsureComponent(CId.ToActivateOnceOnHit);
            }

            var bombs = board.FindItemsWithComponent(LayerId.Items, CId.CountDownBomb);

            foreach (var bomb in bombs)
            {
                bomb.EnsureComponent(CId.ToActivateOnceOnHit);
            }
        }

        // 還在登山的怪物 先不移除 (因為rush event會判斷)
        void CheckTopClimbers()
        {
            // Rebuilds climbersReachedTop, keeping only non-null entries that still have a
            // BoardPosition. Climbers already removed from the board therefore cannot trigger the
            // ClimberReachedTop loss.
            if (climber.climbersReachedTop != null && climber.climbersReachedTop.Count > 0)
            {
                // Copies the list first, because the original is cleared and refilled in place.
                var climbers = new List<Entitas.Entity>(climber.climbersReachedTop);
                climber.climbersReachedTop.Clear();
                for(var i =0; i < climbers.Count; i++)
                {
                    var item = climbers[i];
                    if(item != null && item.HasComponent(CId.BoardPosition))
                    {
                        climber.climbersReachedTop.Add(item);
                    }
                }
            }
        }

        void HandleResult(bool isGameWon, bool forceNextMove)
        {
            // Pruned before branching, so the climber loss check sees only climbers still on the
            // board.
            CheckTopClimbers();

            if (isGameWon)
            {
                handleWin.Dispatch();
                updateGameUI.Dispatch();
                setCompanionCharacterAnimation.Dispatch("combo", true);
            }
            // loss conditions
            else if (PlayerOutOfMoves() && !forceNextMove)
            {
                // Even with no moves left, the round continues if new possible moves can be
                // created on the board.
                var possibleMoves = new List<PossibleMove>();
                findPossibleMoves.Dispatch(possibleMoves, board.allIndices, false);

                var resultValue = new ReturnValue<bool>();
                checkCreatePossibleMoves.Dispatch(resultValue, possibleMoves);
                if(resultValue.value) {
                    // Asks for 2 new moves when none exist and 1 when at least one does.
                    var amount = possibleMoves.Count == 0 ? 2 : 1;
                    var resultValue2 = new ReturnValue<int>();
                    createPossibleMoves.Dispatch(amount, resultValue2);

                    // Cleared after the attempt. PrepareNextMove records possibleMovesHistory only
                    // while this flag is set, so recording stops from here on.
                    round.createPossibleMove = false;
                    // Zero created moves means a NoMovePossible loss. If some were created, no
                    // loss is raised, but the UI update and animation below still run.
                    if(resultValue2.value == 0) {
                        handleLoss.Dispatch(LossReasonId.NoMovePossible);
                        uiState.defeatViewState.lossReason = LossReasonId.NoMovePossible;
                    }
                }
                else {
                    handleLoss.Dispatch(LossReasonId.OutOfMoves);
                    uiState.defeatViewState.lossReason = LossReasonId.OutOfMoves;
                }

                updateGameUI.Dispatch();
                setCompanionCharacterAnimation.Dispatch("aseru", true);
            }
            else if (climber.climbersReachedTop.Count > 0 && !forceNextMove)
            {
                // Reached only when the move limit does not apply or moves remain, and at least
                // one climber still on the board is at the top.
                handleLoss.Dispatch(LossReasonId.ClimberReachedTop);
                uiState.defeatViewState.lossReason = LossReasonId.ClimberReachedTop;
                updateGameUI.Dispatch();
                setCompanionCharacterAnimation.Dispatch("aseru", true);
            }
            // next move
            else
            {
                // The cascade message is shown and the count reset before the next move starts.
                HandleCascadeScoreMessage();
                prepareNextMove.Dispatch();
            }
        }

        private bool PlayerOutOfMoves()
        {
            // The limit applies only when level.maxMoves is above 0, but the count is compared
            // with round.maxMoves. For example, with 20 allowed, the 20th move ends play unless
            // lockByAddMoves is set.
            return level.maxMoves > 0 && round.moves >= round.maxMoves && !round.lockByAddMoves;
        }

        private void HandleCascadeScoreMessage()
        {
            var cascades = round.cascades;
            string message = null;

            // Three tiers: 3 to 5 cascades, 6 to 9, and 10 or more; 0 to 2 shows nothing. For
            // example, 7 cascades picks ui_cascadereward_4.
            if (cascades >= 3 && cascades <= 5)
            {
                message = localizationService.GetText("ui_cascadereward_3");
            }
            else if (cascades >= 6 && cascades <= 9)
            {
                message = localizationService.GetText("ui_cascadereward_4");
            }
            else if (cascades >= 10)
            {
                message = localizationService.GetText("ui_cascadereward_5");
            }

            // Skips the overlay when no tier matched or the localized text came back empty.
            if (!string.IsNullOrEmpty(message))
                overlayText.Set(HintMessageType.Cascade, message);

            // Reset on every call, so each move counts its own cascades.
            round.cascades = 0;
        }
    }
}
