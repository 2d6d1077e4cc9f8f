/*
 * Rejects every board cell, so the inherited Execute never adds input, changes the selection or
 * accepts the action.
 */
namespace TorreDor
{
    public class HandleCompanionChargeBoost : HandleBoost
    {
        [Inject]
        public ICompanion companion { get; set; }

        [Inject]
        public EnterReceivingInputSignal enterReceivingInput { get; set; }

        protected override bool IsSelectable(int index)
        {
            return false;
        }
    }
}
