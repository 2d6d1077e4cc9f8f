/*
 * Drives a fill-sprite progress bar with percentage labels, and separately orders avatar items by
 * ID minus type. RefreshProgressBar clamps the current value and either sets the bar at once or,
 * when there is a change and the object is active, starts the AnimateProgress coroutine. That
 * coroutine fills the bar over one second, updates the labels, then pulses the animator's "state"
 * parameter.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace TorreDor {
	public class CompareItemAvatar : IComparer<IAvatarItem>
	{
		/// <summary>
		/// Orders by ID minus type, so ID 10 of type 2 (key 8) sorts before ID 9 of type 0 (key 9),
		/// returning -1.
		/// </summary>
		public int Compare(IAvatarItem a, IAvatarItem b)
		{
			int aId = a.GetAvatarID() - a.GetAvatarType();
			int bId = b.GetAvatarID() - b.GetAvatarType();
			return Math.Sign(aId - bId);
		}
	}

	public class GachaProgressBar : MonoBehaviour {
		public UISprite progressBar;
		public UISprite progressBg;
		public UILabel totalLabel;
		public UILabel deltaLabel;
		public Animator progressBarAnimator;

		public void SetEnable(bool enable) {
			progressBar.color = enable ? Color.white : Color.gray;
			progressBg.color = enable ? Color.white : Color.gray;
		}

		public void RefreshProgressBar(float currentValue, float delta, float max) {
			if (currentValue > max) {
				currentValue = max;
			}
			if (delta == 0) {
				progressBar.fillAmount = currentValue / max;
				totalLabel.text = currentValue + "%";
				if (deltaLabel != null) {
					deltaLabel.gameObject.SetActive(false);
				}
			} else {
				// Coroutines cannot run on an inactive object, so the bar jumps straight to the
				// clamped final value.
				if (gameObject.activeInHierarchy) {
					StartCoroutine(AnimateProgress(currentValue, delta, max));
				} else {
					progressBar.fillAmount = Mathf.Min((currentValue + delta) / max, 1);
					totalLabel.text = Mathf.Min(currentValue + delta, max) + "%";
				}
			}
		}

		private IEnumerator AnimateProgress(float start, float delta, float max) {
			float startTime = Time.time;
			totalLabel.text = start + "%";
			if (deltaLabel != null) {
				deltaLabel.gameObject.SetActive(true);
				if (delta > 0) {
					deltaLabel.text = "+" + delta + "%";
				} else {
					// A negative change leaves the delta label shown but empty.
					deltaLabel.text = "";
				}
			}
			float from = Math.Max(0, start / max);
			float to = Mathf.Min((start + delta) / max, 1);
			while (Time.time - startTime < 1f) {
				// Elapsed seconds serve as the lerp fraction; for start 40, delta 20, max 100, the
				// fill goes from 0.4 to 0.6.
				progressBar.fillAmount = Mathf.Lerp(from, to, Time.time - startTime);
				yield return new WaitForEndOfFrame();
			}
			progressBar.fillAmount = to;
			if (deltaLabel != null) {
				deltaLabel.gameObject.SetActive(false);
			}
			totalLabel.text = Mathf.Min(start + delta, max) + "%";
			yield return new WaitForSeconds(0.3f);
			// Holds state 1 for 1.2 seconds, then resets it to 0.
			progressBarAnimator.SetInteger("state", 1);
			yield return new WaitForSeconds(1.2f);
			progressBarAnimator.SetInteger("state", 0);

		}
	}
}
