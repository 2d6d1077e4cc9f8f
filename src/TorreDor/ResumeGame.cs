/*
 * Resumes play by entering round.pausedPhase, or by re-entering ReceivingInput when that is the
 * current phase, and then signals that the game resumed. Unlike ResumeGameSafely, it does not
 * require the current phase to be Pausing.
 */
using strange.extensions.command.impl;


namespace TorreDor
{
	public class ResumeGame : Command
	{
		[Inject]
		public IRound round { get; set; }

        [Inject]
        public IGamePhases gamePhases { get; set; }

        [Inject]
        public PostResumeGameSignal postResumeGame { get; set; }

        public override void Execute ()
		{
            //if target phase is "Last", skipped. Unity re-compile occurs, game will crash.
            if (!gamePhases.currentType.ToString().Contains("Last"))
            {
                // When ReceivingInput is current, it is entered again rather than replaced by
                // pausedPhase.
                if (gamePhases.currentType == PhaseType.ReceivingInput)
                {
                    gamePhases.Enter(PhaseType.ReceivingInput);
                }
                else
                {
                    gamePhases.Enter(round.pausedPhase);
                }
                postResumeGame.Dispatch();
            }
		}
    }
}
