/*
 * Sets a pipe's sprite from the event's directions and plays its animation on a pipe move.
 */
using UnityEngine;

namespace TorreDor
{
    public class UpdatePipeEffectView : ComponentEventReceiverBase
    {
        public PipeView pipeView;

        public override float OnEvent(ItemEvents.Event itemEvent)
        {
            if (itemEvent.id == ItemEventId.Update && itemEvent.options.ContainsKey("fromeDir"))
            {
                object fromeDir = 0;
                object toDir = 0;

                itemEvent.options.TryGetValue("fromeDir", out fromeDir);
                itemEvent.options.TryGetValue("toDir", out toDir);

                // Names are built by concatenation: fromeDir 1 and toDir 3 give "pipe13"; a
                // missing toDir is left null, so nothing is appended for it.
                pipeView.SetPipe("pipe" + fromeDir + toDir);
            }
            else if (itemEvent.id == ItemEventId.Pipe_Move && itemEvent.options.ContainsKey("fromeDir"))
            {
                pipeView.PlayAnimation();
            }
            return 0;
        }
    }
}
