/*
 * Spiral-in animation that also hides a background object when the spiral-in has a target
 * position.
 */
using UnityEngine;

namespace TorreDor
{
    public class SpiralInAnimation_BackgroundField : SpiralInAnimation
    {
        public GameObject background;

        public override float OnEvent(ItemEvents.Event itemEvent)
        {
            if (itemEvent.id == ItemEventId.SpiralIn)
            {
                if (itemEvent.options.ContainsKey("targetPosition"))
                {
                    background.SetActive(false);
                }

            }
            // The base animation still handles every event, and its duration is passed on.
            return base.OnEvent(itemEvent);
        }
    }
}
