/*
 * Grows a sprite bar toward a width set by progress. The setter only computes a target width and
 * visibility, and Update moves the drawn width toward that target by tweenStep each frame.
 */
using UnityEngine;

namespace TorreDor
{
	public class ProgressBar : MonoBehaviour
	{
		public bool hideZero;

		public int maxWidth;

		public UISprite bar;

		public int tweenStep;

		private float _progress;

		private int _targetWidth;

		private bool _isVisible;

		public float progress
		{
			get
			{
				return _progress;
			}

			set
			{
				_progress = value;
				// For example, a maxWidth of 200 and progress 0.42 give a floor of 84; values
				// above 1 are capped at maxWidth.
				var progressWidth = Mathf.FloorToInt (maxWidth * progress);
				_targetWidth = Mathf.Min (progressWidth, maxWidth);
				// With hideZero the bar is hidden only at exactly zero progress.
				_isVisible = !hideZero || progress != 0;
			}
		}

		void Update ()
		{
			NGUITools.SetActive (bar.gameObject, _isVisible);
			if (_isVisible) {
				var width = bar.width;
				// When the target is below the current width the bar drops to 0 and then grows
				// back by tweenStep per frame.
				bar.width = width <= _targetWidth ? Mathf.Min (width + tweenStep, _targetWidth) : 0;
			}
		}
	}
}
