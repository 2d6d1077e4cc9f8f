/*
 * Readies play for player input. The first call after start-up only moves the game mode from
 * StartUp to Running, and every later call advances the tutorial instead. It also moves a waiting
 * companion to charging, prepares a hint, and turns drop spawning, treasure spawning and climbing
 * back on.
 */
using strange.extensions.command.impl;


namespace TorreDor
{
    public class InitInput : Command
    {
        [Inject]
        public IRound round { get; set; }

        [Inject]
        public ICompanion companion { get; set; }

        [Inject]
        public AdvanceTutorialSignal advanceTutorial { get; set; }

        [Inject]
        public PrepareHintSignal prepareHint { get; set; }

        [Inject]
        public IDropping dropping { get; set; }

        [Inject]
        public IClimber climber { get; set; }

        [Inject]
        public IBoss boss { get; set; }

        [Inject]
        public IPassiveSkillDataPerRound passiveSkillDataPerRound { get; set; }

        public override void Execute()
        {
            // The start-up call skips the tutorial advance; StartGame advances the tutorial
            // separately on a delay.
            if (round.gameMode == GameMode.StartUp)
            {
                round.gameMode = GameMode.Running;
            }
            else
            {
                advanceTutorial.Dispatch();
            }

            if (companion.state == CompanionState.Waiting)
            {
                companion.state = CompanionState.Charging;
            }
            prepareHint.Dispatch();

            dropping.shouldSpawn = true;
            dropping.shouldSpawnTreasure = true;
            climber.shouldClimb = true;
        }
    }
}
