/*
 * Plays the attached Animation on request. On the finish call, it resets the object to the clip's
 * first frame and notifies listeners.
 */
using System;
using UnityEngine;

namespace TorreDor {
	public class IntroAnimatorView : MonoBehaviour {
		public event Action onAnimationFinished;

		public void StartAnimation() {
			this.GetComponent<Animation>().Play();
		}

		public void StartAnimationFinished() {
			// With no listener, even the reset is skipped.
			if (onAnimationFinished != null) {
				this.GetComponent<Animation>().clip.SampleAnimation(this.gameObject, 0);
				onAnimationFinished();
			}
		}
	}
}
