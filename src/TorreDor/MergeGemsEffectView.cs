/*
 * When initialised with a targetPosition option, glides the effect from its current position to
 * that target plus the shared effect offset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor {
	public class MergeGemsEffectView : EffectView {

		private Vector3 startPosition, targetPosition;

		public override void Init(IDictionary<string, object> options) {
			if(true == options.ContainsKey("targetPosition")) {
				Vector3 targetPosition = (Vector3)(Vector2)options["targetPosition"];
				startPosition = transform.position;
				this.targetPosition = targetPosition + EffectView.offset;
				StartCoroutine(Move());
			}
		}

		IEnumerator Move() {
			float time = 0.0f;
			yield return new WaitForEndOfFrame();
			while(time < 1.0f) {
				// Advancing by 2.5 per second makes the glide last about 0.4 seconds; clamping to
				// 1 ends it exactly on the target.
				time += Time.deltaTime * 2.5f;
				if(time > 1.0f) { time = 1.0f; }
				transform.position = Vector3.Lerp(startPosition, targetPosition, time);
				yield return new WaitForFixedUpdate();
			}
		}
	}
}
