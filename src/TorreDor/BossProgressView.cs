/*
 * Shows a boss objective as a shrinking bar and a pulsing avatar. UpdateProgress turns the
 * objective's remaining share into a fill amount and acts only when that share changes. A drop in
 * the bar is animated by a coroutine, and any rise is applied at once. Each change also plays the
 * avatar animation and sets the avatar sprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TorreDor
{
	public class BossProgressView:MonoBehaviour
	{
		private const float MIN_BAR_PROGRESS = 0.01f;

		public UISprite bossProgressBar;

		public UISprite avatar;

		public Animation avatarAnimation;

		/// <summary>
		/// Holds the raw remaining share before it is remapped to the bar range, and is used for
		/// change detection and the avatar choice.
		/// </summary>
		private float _currentProgress;

		public void UpdateProgress(ObjectiveProgress progressItem)
		{
			if(bossProgressBar!=null)
			{
				// For example, a target of 20 with 5 collected gives 0.75, which is then mapped to
				// 0.01 + 0.99 × 0.75 = 0.7525, so the bar never fully empties.
				float progress = ((float)(progressItem.target - progressItem.collected) / (float)progressItem.target);
				if (progress != _currentProgress)
				{
					_currentProgress = progress;
					progress = Mathf.Lerp (MIN_BAR_PROGRESS, 1f, progress);
					// Stops any earlier fill animation so two coroutines do not write the fill
					// amount together.
					StopAllCoroutines ();
					if (progress < bossProgressBar.fillAmount && gameObject.activeInHierarchy)
					{
						StartCoroutine (AnimateProgress (bossProgressBar.fillAmount, progress));
					}
					else
					{
						bossProgressBar.fillAmount = progress;
					}
					avatarAnimation.Play ();
					SetAvatarExpression ();
				}
			}
		}

		void SetAvatarExpression()
		{
			if (_currentProgress > 0.5f) {
				avatar.spriteName = "boss_bar_head01";
			} else if (_currentProgress >= 0.25f) {
				avatar.spriteName = "boss_bar_head01";
			} else if(_currentProgress > 0.0f) {
				avatar.spriteName = "boss_bar_head01";
			} else {
				avatar.spriteName = "boss_bar_head01";
			}
		}

		IEnumerator AnimateProgress(float from, float to)
		{
			var startTime = Time.time;
			while(bossProgressBar.fillAmount != to)
			{
				// The factor reaches 1 after a quarter second, and Lerp clamps it, so the bar
				// settles on the target value.
				bossProgressBar.fillAmount = Mathf.Lerp (from, to, (Time.time - startTime) * 4.0f);
				yield return new WaitForEndOfFrame ();
			}
		}
	}
}
