/*
 * Shows the entry head that matches a pipe's incoming direction, updates the pipe's sprite from
 * both directions, and plays its animation on a pipe move.
 */
using UnityEngine;

namespace TorreDor
{
    public class UpdatePipeInHeadView : ComponentEventReceiverBase
    {
        public PipeView pipeView;
        public GameObject[] inHeads;

        public override float OnEvent(ItemEvents.Event itemEvent)
        {
            if (itemEvent.id == ItemEventId.Update && itemEvent.options.ContainsKey("fromeDir"))
            {
                object fromeDir = 0;
                object toDir = 0;

                itemEvent.options.TryGetValue("fromeDir", out fromeDir);
                itemEvent.options.TryGetValue("toDir", out toDir);

                for (int i = 0; i < inHeads.Length; i++)
                {
                    // The cast needs a boxed int; with fromeDir 2 and four heads, only index 2 is
                    // shown and the other three are hidden.
                    if (i == (int)fromeDir)
                    {
                        inHeads[i].SetActive(true);
                    }
                    else
                    {
                        inHeads[i].SetActive(false);
                    }
                }
                // For example, fromeDir 2 and toDir 0 select "pipe20".
                pipeView.SetPipe("pipe" + fromeDir + toDir);
            }
            else if (itemEvent.id == ItemEventId.Pipe_Move && itemEvent.options.ContainsKey("fromeDir"))
            {
                // A move event only needs fromeDir to be present; its value is not read.
                pipeView.PlayAnimation();
            }
            return 0;
        }

        void Start()
        {
        }
    }
}
