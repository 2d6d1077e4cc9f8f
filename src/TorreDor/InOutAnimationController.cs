/*
 * On Dissolve, plays the outAnimation clip on this object's Animation component after the event's
 * delay and returns 0.5 plus that delay; other events just return the delay.
 */
using System.Collections;
using UnityEngine;

namespace TorreDor {
	public class InOutAnimationController : ComponentEventReceiverBase {

		public AnimationClip outAnimation;
		
		public override float OnEvent(ItemEvents.Event itemEvent) {
			float duration = 0f;
			if (itemEvent.id == ItemEventId.Dissolve) {
				StartCoroutine(PlayAnimationDelayed(itemEvent.delay));
				duration = 0.5f;
			}

			return duration + itemEvent.delay;
		}

		IEnumerator PlayAnimationDelayed(float delay) {
			yield return new WaitForSeconds(delay);
            GetComponent<Animation>().Play(outAnimation.name);
		}
	}
}
