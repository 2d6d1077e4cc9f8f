/*
 * Reacts to item events by starting a coroutine that, after the event's delay, either plays the
 * activation clip on this object's Animation or stops it and deactivates the listed children.
 */
using UnityEngine;
using System.Collections;


namespace TorreDor
{
    public class ActivateDeactivateComponent : ComponentEventReceiverBase
    {
        public GameObject[] childrenToDisable = new GameObject[0];
        public AnimationClip clipToPlayWhenActivated;

        public override float OnEvent(ItemEvents.Event itemEvent)
        {
            float duration = 0;

            if (itemEvent.id == ItemEventId.Initial
                || itemEvent.id == ItemEventId.Activated)
            {
                StartCoroutine(PlayAnimationDelayed(itemEvent.delay, true));
            }
            else if (itemEvent.id == ItemEventId.Deactivated)
            {
                StartCoroutine(PlayAnimationDelayed(itemEvent.delay, false));
            }

            // duration stays 0, so this returns the delay alone; an event delayed 0.5 s returns
            // 0.5. Other event ids start nothing but still return their delay.
            return duration + itemEvent.delay;
        }

        private IEnumerator PlayAnimationDelayed(float delay, bool state)
        {
            // Even a zero delay resumes only on a later frame.
            yield return new WaitForSeconds(delay);

            if (state)
            {
                // Plays by clip name, so that clip must be registered on this Animation component.
                GetComponent<Animation>().Play( clipToPlayWhenActivated.name);
            }
            else
            {
                GetComponent<Animation>().Stop();

                foreach(GameObject child in childrenToDisable)
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
    }
}
