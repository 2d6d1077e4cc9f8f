/*
 * Rejects every board cell, so for this boost the inherited Execute never records input, changes
 * the selection or accepts the action.
 */
namespace TorreDor {

    internal class HandleGemSortBoost : HandleBoost {

        [Inject]
        public FindSolvableColorsSignal findSolvableColors { get; set; }
		
        [Inject]
        public MoveItemToSignal moveItemTo { get; set; }
		
        [Inject]
        public EnterRenderDissolvingSignal enterRenderDissolving { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IRound round { get; set; }

        protected override bool IsSelectable(int index)
        {
            return false;
        }
	}
}
