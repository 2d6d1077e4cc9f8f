/*
 * Re-dispatches a drag as a tap on the pair's target index; only that index is read.
 */
using strange.extensions.command.impl;

namespace TorreDor
{
    public class HandleEditorDragInput : Command
    {
        [Inject]
        public PairData pair { get; set; }
        [Inject] public HandleTapInputSignal handleTap { get; set; }

        public override void Execute()
        {
            handleTap.Dispatch(pair.targetIndex);
        }
    }
}
