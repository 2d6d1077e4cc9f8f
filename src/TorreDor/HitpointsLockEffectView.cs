/*
 * Feeds an Animator's hit_points integer from hitpoint change events, like the plain hitpoints
 * effect: a real change writes the new hitpoints after the event's delay, and unchanged hitpoints
 * write ten minus hitpoints at once. It also reports how long the caller should wait: nonzero only
 * for a real change, zero for unchanged hitpoints and other events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor {
    [ExecuteInEditMode]
    public class HitpointsLockEffectView : ComponentEventReceiverBase {
        public Animator animator;

        const int ANIMATION_INTEGER_BASE = 10;

        public override float OnEvent(ItemEvents.Event itemEvent) {
            float particleDelay = 0f;
            
            if (itemEvent.id == ItemEventId.HitpointsChanged) {
                int hitpointsStart = (int) itemEvent.options["hitpointsStart"];
                int hitpoints = (int) itemEvent.options["hitpoints"];

                if (hitpointsStart == hitpoints) { // Make sure Animator is up to date
                    StartCoroutine(StartAnimationDelayed(ANIMATION_INTEGER_BASE - hitpoints, 0.0f));
                }
                else {
                    // Fixed values that ignore the event's delay: a drop from 2 to 0 reports 2.0,
                    // a drop from 3 to 2 reports 1.0.
                    particleDelay = hitpoints == 0 ? 2.0f : 1.0f;
                    StartCoroutine(StartAnimationDelayed(hitpoints, itemEvent.delay));
                }
            }

            return particleDelay;
        }
        
        IEnumerator StartAnimationDelayed(int index, float delay) {
			yield return new WaitForSeconds(delay);
            animator.SetInteger("hit_points", index);
		}
    }
}
