/*
 * Handles quitting a match. It charges a life when the energy system is off and at least one move
 * was made. It resets the serial-victory streak when the current level qualifies, then reports the
 * match end as Quit.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
    public class CancelGame : Command
    {
        [Inject]
        public SubtractLifeSignal substractLife { get; set; }

        [Inject]
        public HandleMatchEndSignal handleMatchEnd { get; set; }

        [Inject]
        public IRoundStats roundStats { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IActivityConfig activity { get; set; }

        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public ISerialVictoryPiciConfigList serialVictoryPiciConfigList { get; set; }

        public override void Execute()
        {
            if(!settings.useEnergySystem && roundStats.moves > 0) {
                substractLife.Dispatch(Alsanor.ThreadSafe.Time.EpochTime());
            }

            // The helper rechecks the activity flag, then requires the level to be in the
            // configured range and the previous level to have zero stars.
            if(activity.serialVectory && GetSerialVectoryStatus(levelList.level.levelNum)) {
                // Clears both the user's stored count and the UI copy, so the two stay in step.
                user.serialVectoryCount = 0;
                ModelInstance.Instance.uIState.serialVicCount = 0;
            }

            handleMatchEnd.Dispatch(RoundStats.Result.Quit);
        }

        private bool GetSerialVectoryStatus(int levelNum)
        {
            var result = false;
            if(activity.serialVectory) {
                var matchVictoryLvNum = serialVictoryPiciConfigList.IsInLevelRange(activity.serialVectoryControlId, levelNum);
                // Looks one level back. For example, level 5 checks GetStars(4), and only 0 stars
                // there counts.
                var victorySelObj = user.GetStars(levelNum - 1) == 0;
                result = matchVictoryLvNum && victorySelObj;
            }
            return result;
        }
    }
}
