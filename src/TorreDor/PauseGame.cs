/*
 * Enters the Pausing phase and stores the interrupted phase in round.pausedPhase for ResumeGame
 * and ResumeGameSafely.
 */
using strange.extensions.command.impl;


namespace TorreDor
{
	public class PauseGame : Command
	{
		[Inject]
		public IGamePhases phases { get; set; }

        [Inject]
        public IRound round { get; set; }

        public override void Execute ()
		{
			// A repeated pause is ignored, so pausedPhase never becomes Pausing itself.
			if (phases.currentType != PhaseType.Pausing)
			{
                round.pausedPhase = phases.currentType;
				phases.Enter(PhaseType.Pausing);
			}
		}
	}
}
