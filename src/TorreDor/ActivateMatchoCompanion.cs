/*
 * Starts this companion by loading its remaining moves from the color-limiter setting and marking
 * it activated. It then sets the state to Running, which overrides anything ActivatedCompanion
 * set, and refreshes the game UI.
 */
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor
{
	internal class ActivateMatchoCompanion : ActivateCompanion
	{
		[Inject] public ISettings settings { get; set; }
		[Inject] public UpdateGameUISignal updateGameUI { get; set; }

		public override void Execute()
		{
			companion.remainingMoves = settings.colorLimiterCompanionMovesActive;
			ActivatedCompanion();
			companion.state = CompanionState.Running;
			updateGameUI.Dispatch();
		}
	}
}
