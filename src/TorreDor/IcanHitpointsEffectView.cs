/*
 * Feeds an Animator's hit_points integer from hitpoint change events and, each time, also fires
 * Show on a second effect animator. A real change writes the new hitpoints after the event's
 * delay, while unchanged hitpoints write ten minus hitpoints at once. Returns zero for every
 * event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor {
    [ExecuteInEditMode]
    public class IcanHitpointsEffectView : ComponentEventReceiverBase {
        public Animator animator;
        public Animator effectAnimator;

        const int ANIMATION_INTEGER_BASE = 10;
        static readonly string NAME_PREFIX = "fishcan_";

        public override float OnEvent(ItemEvents.Event itemEvent) {
            if (itemEvent.id == ItemEventId.HitpointsChanged) {
                int hitpointsStart = (int) itemEvent.options["hitpointsStart"];
                int hitpoints = (int) itemEvent.options["hitpoints"];

                if (hitpointsStart == hitpoints) { // Make sure Animator is up to date
                    // E.g. hitpoints 4 unchanged writes 6 immediately.
                    StartCoroutine(StartAnimationDelayed(ANIMATION_INTEGER_BASE - hitpoints, 0.0f));
                }
                else {
                    StartCoroutine(StartAnimationDelayed(hitpoints, itemEvent.delay));
                }
            }

			return 0f;
		}
		
		IEnumerator StartAnimationDelayed(int index, float delay) {
			yield return new WaitForSeconds(delay);
			animator.SetInteger("hit_points", index);
			// Resetting first clears any Show trigger not yet consumed, so only one fresh trigger
			// is pending.
			effectAnimator.ResetTrigger("Show");
			effectAnimator.SetTrigger("Show");
		}
    }
}
