/*
 * Base command for applying a boost the player chose. It pauses viral spreading and climbing, then
 * lets the subclass apply the effect through ProcessBoost. When that returns true, one use is
 * charged to the user's stock, drawing first on free uses, then on a time-limited entry, then on
 * the owned amount, and round statistics are counted for the paid paths. Whatever ProcessBoost
 * returns, the selection is reset, the boost UI refreshed, the round flagged to rebuild possible
 * moves and the user saved. GotoNextPhase, which subclasses may override, then picks the following
 * phase.
 */
using Entitas;
using System.Collections.Generic;
using strange.extensions.command.impl;
using Alsanor.Utils;

namespace TorreDor
{
    public abstract class AcceptBoost : Command
    {
        protected abstract BoostType boostType { get; }
        [Inject] public IBoost boost { get; set; }
        [Inject] public IViralSpread viralSpread { get; set; }
        [Inject] public IClimber climber { get; set; }
        [Inject] public IRound round { get; set; }
        [Inject] public EnterHandleItemsSignal enterHandleItems { get; set; }
        [Inject] public IUser user { get; set; }
        [Inject] public UpdateBoostsUISignal updateBoostUI { get; set; }
        [Inject] public SaveUserSignal saveUser { get; set; }
        [Inject] public ResetBoostSelectionSignal resetBoostSelection { get; set; }
        [Inject] public IGamePhases gamePhases { get; set; }
        [Inject] public ITutorial tutorial { get; set; }
        [Inject] public IRoundStats roundStats { get; set; }
        [Inject] public IAudioService audioService { get; set; }
        [Inject] public ResetCompanionTargetsSignal resetCompanionTargets { get; set; }

        public override void Execute()
        {
            resetCompanionTargets.Dispatch();
            viralSpread.isSpreading = false;
            climber.shouldClimb = false;


            // A false result skips all charging below, but the cleanup, save and phase change
            // after this block still run.
            if (ProcessBoost())
            {
                var timeLimitedBoosts = user.timeLimitedBoosts[boost.type];
                BoostData boostData = user.boosts[boost.type];
                if (boostData == null)
                {
                    Log.Error("Boost item null error " + boostType);
                }

                int boostPrevAmount = boostData.amount;
                bool isFreeBoost = boostData.freeAmount > 0;

                // During an active tutorial nothing is charged or counted, so the user's stock
                // stays as it was.
                if (!tutorial.isActive)
                {
                    boostData.useAmount++;
                    if (boostData.freeAmount > 0)
                    {
                        boostData.freeAmount--;
                    }
                    else if (timeLimitedBoosts.Count > 0)
                    {
                        int usedBoostCounter;
                        roundStats.boostsUsed.TryGetValue(boostType, out usedBoostCounter);
                        roundStats.boostsUsed[boostType] = usedBoostCounter + 1;

                        // Finds the smallest stamp in the list and removes one occurrence of it;
                        // with stamps 300, 120 and 450 the entry 120 is consumed.
                        long timeout = timeLimitedBoosts[0];
                        foreach (var stamp in timeLimitedBoosts)
                        {
                            if (timeout > stamp)
                            {
                                timeout = stamp;
                            }
                        }
                        timeLimitedBoosts.Remove(timeout);

                    }
                    else
                    {
                        boostData.amount--;
                        // Clamps at zero so a use taken with an empty stock never leaves a
                        // negative amount.
                        if (boostData.amount <= 0)
                        {
                            boostData.amount = 0;
                        }
                        int usedBoostCounter;
                        roundStats.boostsUsed.TryGetValue(boostType, out usedBoostCounter);
                        roundStats.boostsUsed[boostType] = usedBoostCounter + 1;

                        // Purchased uses are counted separately and only while amountPurchased is
                        // positive; each such use lowers it by one alongside amount.
                        if (boostData.amountPurchased > 0)
                        {
                            roundStats.purchasedBoostsUsed.TryGetValue(boostType, out usedBoostCounter);
                            roundStats.purchasedBoostsUsed[boostType] = usedBoostCounter + 1;

                            boostData.amountPurchased -= 1;
                        }
                    }
                }


                int boostCurrentAmount = boostData.amount;
                // Consistency check: when a free use was consumed the owned amount must not move,
                // so any difference between the before and after values is logged.
                if (isFreeBoost && boostPrevAmount != boostCurrentAmount)
                {
                    Log.Error("Boost item count changed error " + boostType + " old " + boostPrevAmount + " new " + boostCurrentAmount);
                }
            }

            resetBoostSelection.Dispatch();
            updateBoostUI.Dispatch(boost.type);
            round.createPossibleMove = true;
            round.lastActionType = LastActionType.UseBoost;
            saveUser.Dispatch(true);

            // Runs after every signal above has been dispatched; the default enters
            // RenderBoostAnimation.
            GotoNextPhase();
        }

        virtual protected void GotoNextPhase()
        {
            gamePhases.Enter(PhaseType.RenderBoostAnimation);
        }

        protected abstract bool ProcessBoost();
    }
}
