/*
 * Refreshes the game UI, dispatches the score-text signal, and then switches the game phases to
 * RenderDissolving, in that order.
 */
using strange.extensions.command.impl;

namespace TorreDor {
    public class EnterDissolving : EnterPhase {
    
        [Inject] public UpdateGameUISignal updateGameUI { get; set; }
        [Inject] public IRound round { get; set;}
	    [Inject] public AddScoreTextsSignal addScoreText { get; set; }	


        public override void Execute() {
            updateGameUI.Dispatch();
            addScoreText.Dispatch();
            Enter(PhaseType.RenderDissolving);
        }
    }
}
