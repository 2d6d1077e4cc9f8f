/*
 * Ends a round as a loss for the injected reason. It copies objective colour counts into the
 * victory view, charges a life when the energy system is off, and reports the reason to the Pitaya
 * mission tracker. It then picks the transition screen and enters the Losing phase on the Game
 * screen. Only NoMovePossible also dispatches the match end as Lost here. Last, it may advance the
 * bless-of-god-corner charge for the current level.
 */
namespace TorreDor
{
    public class HandleLoss : HandleScreenFlow
    {
        /// <summary>
        /// Filled from the HandleLossSignal payload, as dispatched by HandleEndOfMove, PrepareMove
        /// and PrepareNextMove.
        /// </summary>
        [Inject]
        public LossReasonId lossReason { get; set; }

        [Inject]
        public ILevel level { get; set; }

        [Inject]
        public SubtractLifeSignal substractLife { get; set; }

        [Inject]
        public HandleMatchEndSignal handleMatchEnd { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IObjectives objectives { get; set; }

        [Inject]
        public IUIState uiState { get; set; }

        [Inject]
        public ICustomLevelDic customLevels { get; set; }

        public override void Execute()
        {
            foreach (var colorId in objectives.colors.Keys)
            {
                uiState.victoryView.AddColorCount(colorId, objectives.colors[colorId]);
            }

            Log.Info("LOST ROUND " + lossReason + " [" + level.name + "]");

            if(!settings.useEnergySystem)
            {
                substractLife.Dispatch(Alsanor.ThreadSafe.Time.EpochTime());
            }

            // Any tracker exception is caught and logged, so a tracking failure cannot stop the
            // phase switch below.
            try
            {
                switch (lossReason)
                {
                    case LossReasonId.OutOfMoves:
                        EvleRix.Data.PitayaData.Mission(level.levelNum.ToString(), "fail", "OutOfMoves");
                        break;
                    case LossReasonId.ClimberReachedTop:
                        EvleRix.Data.PitayaData.Mission(level.levelNum.ToString(), "fail", "ClimberReachedTop");
                        break;
                    case LossReasonId.NoMovePossible:
                        EvleRix.Data.PitayaData.Mission(level.levelNum.ToString(), "fail", "NoMovePossible");
                        break;
                }
            }
            catch
            {
                UnityEngine.Debug.Log("Pitaya.Mission error");
            }

            // Chosen before the phase switch so the view event carries the matching transition.
            var screenId = GetScreenId(lossReason);

            if (lossReason == LossReasonId.NoMovePossible)
                handleMatchEnd.Dispatch(RoundStats.Result.Lost);

            // Sends the view event Game!<screenId>, for example Game!LostClimber.
            SwitchToPhase(PhaseType.Losing, GAME_SCREEN_ID, screenId);

            ChargeBlessOfGodCornerBonus();

        }

        /// <summary>
        /// OutOfMoves maps to Quit on event special levels and to Lost elsewhere. ClimberReachedTop
        /// maps to LostClimber. Every other reason, NoMovePossible included, maps to Quit.
        /// </summary>
        string GetScreenId(LossReasonId lossReason)
        {
            switch (lossReason)
            {
                case LossReasonId.OutOfMoves:
                    return (LevelType.IsEventSpecialLevel(level.levelNum))? "Quit" : "Lost";
                case LossReasonId.ClimberReachedTop:
                    return "LostClimber";
                default:
                    return "Quit";
            }
        }

        /// <summary>
        /// Keyed by the level list service's current index rather than level.levelNum. A level's
        /// first loss only creates its charge entry. Later losses add one progress only while
        /// cdRecover is 0.
        /// </summary>
        private void ChargeBlessOfGodCornerBonus()
        {
            int currentLevelNum = ModelInstance.Instance.levelListService.currentLevelIndex;
            var blessOfGodCornerProgress = ModelInstance.Instance.user.blessOfGodCornerProgress;
            if (!customLevels.GetItemByLevel(currentLevelNum).isBlessOfGodCorner)
            {
                return;
            }
            if (!blessOfGodCornerProgress.ContainsKey(currentLevelNum))
            {
                blessOfGodCornerProgress.Add(currentLevelNum, new DiceBuffDic.BlessOfGodCornerCharge());
                return;
            }
            var blessOfGodCorner = blessOfGodCornerProgress[currentLevelNum];
            if (blessOfGodCorner.cdRecover == 0)
            {
                blessOfGodCorner.progress++;
                TorreDor.Log.Info("God of corner: current charge progress=" + blessOfGodCorner.progress);
            }
        }
    }
}
