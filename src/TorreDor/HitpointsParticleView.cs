/*
 * Fires the animator's dissolve trigger after the event's delay whenever hitpoints actually
 * change, and returns that delay for every event, including ones it ignores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor {
    public class HitpointsParticleView : ComponentEventReceiverBase {
        public Animator animator;

        public override float OnEvent(ItemEvents.Event itemEvent) {
            if (itemEvent.id == ItemEventId.HitpointsChanged) {
                int hitpointsStart = (int) itemEvent.options["hitpointsStart"];
                int hitpoints = (int) itemEvent.options["hitpoints"];

                // Events whose start and end hitpoints match fire no trigger.
                if (hitpointsStart != hitpoints) {
                    StartCoroutine(ShowParticlesDelayed(itemEvent.delay));
                }
            }

            return itemEvent.delay;
        }

        IEnumerator ShowParticlesDelayed(float delay) {
			yield return new WaitForSeconds(delay);
            animator.SetTrigger("dissolve");
		}
    }
}
