/*
 * Plays a half-second show-then-hide animator cycle when an item dissolves or its hitpoints change
 * to a non-negative value, and reports that length plus the event's delay.
 */
using System.Collections;
using UnityEngine;

namespace TorreDor {
	public class CreatorDissolve : ComponentEventReceiverBase {
		Animator _animator;

		void Awake() {
			_animator = GetComponent<Animator>();
		}

		public override float OnEvent(ItemEvents.Event itemEvent) {
			float duration = 0f;
			if (itemEvent.id == ItemEventId.HitpointsChanged) {
				if ((int) itemEvent.options["hitpoints"] >= 0) {
					StartCoroutine(Play());
					duration = 0.5f;
				}
			}

			if (itemEvent.id == ItemEventId.Dissolve) {
				StartCoroutine(Play());
				duration = 0.5f;
			}

			// Only one branch can match, so this is 0.5 plus delay or just the delay; the
			// animation itself starts at once and does not wait for the delay.
			return duration + itemEvent.delay;
		}

		IEnumerator Play() {
			_animator.ResetTrigger("hide");
			_animator.ResetTrigger("show");
			_animator.SetTrigger("show");
			yield return new WaitForSeconds(0.5f);
			_animator.SetTrigger("hide");
		}
	}
}
