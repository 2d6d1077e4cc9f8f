/*
 * Resumes only from the Pausing phase, entering the phase PauseGame saved and signalling the
 * resume. In any other phase it does nothing, so a stray call cannot jump back to an old
 * pausedPhase.
 */
using strange.extensions.command.impl;


namespace TorreDor
{
    public class ResumeGameSafely : Command
    {
        [Inject]
        public IRound round { get; set; }

        [Inject]
        public IGamePhases gamePhases { get; set; }

        [Inject]
        public PostResumeGameSignal postResumeGame { get; set; }

        public override void Execute()
        {
            if (gamePhases.currentType == PhaseType.Pausing)
            {
                gamePhases.Enter(round.pausedPhase);
                postResumeGame.Dispatch();
            }
        }
    }
}
