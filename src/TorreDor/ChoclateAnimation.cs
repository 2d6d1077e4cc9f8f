/*
 * Plays the chocolate's copy or dissolve clip on the legacy Animation component after the event
 * delay. After a copy, or when the requested clip is missing, it switches to the idle clip 0.7 s
 * later.
 */
using System.Collections;
using UnityEngine;

namespace TorreDor {
    public class ChoclateAnimation : ComponentEventReceiverBase {

        public override float OnEvent (ItemEvents.Event itemEvent) {
            float delay = 0f;

            switch (itemEvent.id) {
                case ItemEventId.Copy:
                    StartCoroutine(PlayAnimationDelayed("chocolate_copy", itemEvent.delay));
                    delay = 0.5f;
                    break;
                case ItemEventId.Dissolve:
                    StartCoroutine(PlayAnimationDelayed("chocolate_dissolving", itemEvent.delay));
                    delay = 0.5f;
                    break;
            }

            // The caller waits the event delay plus 0.5 s for copy and dissolve, and just the
            // event delay for any other event.
            return delay + itemEvent.delay;
        }

        IEnumerator PlayAnimationDelayed( string ani_name ,float delay) {
            yield return new WaitForSeconds(delay);

            if (GetComponent<Animation>()[ani_name]) {
                GetComponent<Animation>()[ani_name].speed = 1;
                GetComponent<Animation>().Play(ani_name, PlayMode.StopAll);
                // A dissolve ends here and never goes back to idle.
                if (ani_name == "chocolate_dissolving") {
                    yield break;
                }
            }

            yield return new WaitForSeconds(0.7f);
            GetComponent<Animation>()["chocolate_idle"].speed = 1;
            GetComponent<Animation>().Play("chocolate_idle", PlayMode.StopAll);
        }
    }

}
