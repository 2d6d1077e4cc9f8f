/*
 * Plays one animation clip backward for the Initial and Activated events and forward for the
 * Deactivated event, after the event's delay. OnEvent only starts a coroutine, which does the
 * playing and records the last event id it applied so that a repeated event is ignored.
 */
namespace TorreDor
{
    using System.Collections;
    using UnityEngine;

    public class MagnetActivateDeactivateComponent : ComponentEventReceiverBase
    {
        public AnimationClip clipToPlayWhenActivated;

        /// <summary>
        /// Last event id that actually played the clip, compared before waiting so that a repeated
        /// event is dropped at once.
        /// </summary>
        private ItemEventId currentItemEventID;

        public override float OnEvent(ItemEvents.Event itemEvent)
        {
            float duration = 0f;

            StartCoroutine(PlayAnimationDelayed(itemEvent.delay, itemEvent));

            // The duration stays 0, so callers are told only the delay, not the clip length.
            return duration + itemEvent.delay;
        }

        private IEnumerator PlayAnimationDelayed(float delay, ItemEvents.Event itemEvent)
        {
            // Checked before the delay, so two different events sent close together both pass and
            // play in turn.
            if (currentItemEventID == itemEvent.id)
            {
                yield break;
            }

            yield return new WaitForSeconds(delay);

            if (currentItemEventID == itemEvent.id)
            {
                yield break;
            }

            if (itemEvent.id == ItemEventId.Initial)
            {
                // Speed -1 with time set to the clip length plays the clip from its end back to
                // its start.
                GetComponent<Animation>()[this.clipToPlayWhenActivated.name].speed = -1;
                GetComponent<Animation>()[this.clipToPlayWhenActivated.name].time = this.clipToPlayWhenActivated.length;
                GetComponent<Animation>().Play(this.clipToPlayWhenActivated.name);
                this.currentItemEventID = itemEvent.id;
            }
            else if (itemEvent.id == ItemEventId.Activated)
            {
                GetComponent<Animation>()[this.clipToPlayWhenActivated.name].speed = -1;
                GetComponent<Animation>()[this.clipToPlayWhenActivated.name].time = this.clipToPlayWhenActivated.length;
                GetComponent<Animation>().Play(this.clipToPlayWhenActivated.name);
                this.currentItemEventID = itemEvent.id;
            }
            else if (itemEvent.id == ItemEventId.Deactivated)
            {
                // Speed 1 from time 0 plays the clip forward from the start.
                GetComponent<Animation>()[this.clipToPlayWhenActivated.name].speed = 1;
                GetComponent<Animation>()[this.clipToPlayWhenActivated.name].time = 0f;
                GetComponent<Animation>().Play(this.clipToPlayWhenActivated.name);
                this.currentItemEventID = itemEvent.id;
            }
        }
    }
}
