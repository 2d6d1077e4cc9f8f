/*
 * Runs the last-hurrah sequence one step per execution, keyed on lastHurrah.nextPhase. Each step
 * does its work, stores the step to run next, then enters a phase so this command runs again.
 * Scoring applies the multiplier, fireworks refresh the UI and score texts and end the turn, and
 * clean-up logs the score. Any other value reports that the sequence has finished.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
	public class HandleLastHurrahPhase : HandleScreenFlow
	{
		[Inject]
		public ILastHurrah lastHurrah { get; set; }

		[Inject]
		public IScore score { get; set; }

		[Inject]
		public HandleLastHurrahFinishedSignal handleLastHurrahFinished { get; set; }

		[Inject]
		public UpdateGameUISignal udpateGameUI { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public ISettings settings { get; set; }

		[Inject]
		public AddScoreTextsSignal addScoreText { get; set; }

		[Inject]
		public TurnEndSignal turnEndSignal { get; set; }

		public override void Execute()
		{
			switch (lastHurrah.nextPhase)
			{
				case PhaseType.LastHurrahScoring:
					// When item activation returns true, nextPhase is not changed, so the scoring
					// step runs again once the items are handled.
					if (LastHurrahHelper.ActivateItems(board, settings))
					{
						phases.Enter(PhaseType.LastHurrahHandleItems);
					}
					else
					{
						score.SetMultiplier(settings.lastHurrahScoreMultiplier);
						lastHurrah.nextPhase = PhaseType.LastHurrahRenderFireworks;
						phases.Enter(PhaseType.LastHurrahScoring);
					}
					break;

				case PhaseType.LastHurrahRenderFireworks:
					udpateGameUI.Dispatch();
					addScoreText.Dispatch();
					lastHurrah.nextPhase = PhaseType.LastHurrahCleanUp;
					phases.Enter(PhaseType.LastHurrahRenderFireworks);
					turnEndSignal.Dispatch();
					break;

				case PhaseType.LastHurrahCleanUp:
					Log.Info(" ____ LAST HURRAH SCORE: " + score.amount);
					lastHurrah.nextPhase = PhaseType.None;
					phases.Enter(PhaseType.LastHurrahCleanUp);
					break;

				default:
					handleLastHurrahFinished.Dispatch();
					break;
			}
		}
	}
}
