/*
 * Shows a score that counts up toward a target, with a fill bar and three stars at fixed positions
 * along it. Init sets the thresholds, places and resets the stars and draws once. SetScore sets
 * the target, and Update then raises the shown value each frame until it reaches the target.
 * UpdateView maps the shown value onto the bar piecewise between star positions. Stars are lit
 * separately through PlayStarAnimation after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace TorreDor
{
	public class ScoreView : MonoBehaviour
	{
		public GameHUDView gameHudView;
		
		public UILabel progressLabel;

		public StarView[] starViews;

		public UISprite bar;

		public float maxStarPosition;

		public float minProgressBarFill;

		public float maxProgressBarFill;

		public float starActivateDelay;

		/// <summary>
		/// Bar fractions where the three stars sit; Init and UpdateView index this by star, so it
		/// limits them to three stars.
		/// </summary>
		IList<float> _starPositions = new List<float>() { 0.333f, 0.666f, 1.0f };

		private const float secondsToFillTheWholeBar = 8;

		private const int starCount = 3;

		private int _value;

		private int _targetValue;

		private int _stars;

		private string _thousandsSeparator;

		private IList<int> _starThresholds;

		private float _animationSpeed;

		public void Init (IList<int> starValues, string thousandsSeparator)
		{
			_starThresholds = starValues;
			_value = 0;
			_stars = 0;
			_thousandsSeparator = thousandsSeparator;
			for (int i = 0; i < starViews.Length; i++) {
				var starView = starViews [i];
				starView.transform.localPosition = new Vector3 (maxStarPosition * _starPositions [i], starView.transform.localPosition.y, 0);
				starView.Reset ();
			}
			UpdateView ();
		}

		public void SetScore (int value)
		{
			_targetValue = value;
			// The speed is the remaining gap per second, so a count-up takes about a second; for
			// example, 0 to 3000 at 60 fps adds 50 per frame.
			_animationSpeed = _targetValue - _value;
		}

		public void PlayStarAnimation (int starNum)
		{
			StartCoroutine (DelayPlayStarAniamtion (starNum));
			// The star count is recorded at once, although the star itself lights up later.
			_stars = starNum;
		}

		IEnumerator DelayPlayStarAniamtion (int starNum)
		{
			yield return new WaitForSeconds (starActivateDelay + 0.3f);
			// starNum counts from 1, so star 1 lights starViews[0].
			starViews [starNum - 1].Activate ();
		}

		void Update ()
		{
			if (_value < _targetValue) {
				// Adds at least 1 per frame so that small gaps still finish. Only upward moves are
				// animated; a lower target leaves the shown value unchanged.
				_value += Math.Max (1, (int)(_animationSpeed * Time.deltaTime));
				if (_value > _targetValue) {
					_value = _targetValue;
				}
				UpdateView ();
			}
		}

		int GetStarsByScore (int score)
		{
			int stars = 0;
			// Returns the highest index, plus one, whose threshold the score meets.
			for (int i = 0; i < _starThresholds.Count; i++) {
				if (score >= _starThresholds [i]) {
					stars = i + 1;
				}
			}
			return stars;
		}

		void UpdateView ()
		{
			var stars = GetStarsByScore (_value);
			float fillProgress;
			if (stars < starCount) {
				var starThresholdDown = stars > 0 ? _starThresholds [stars - 1] : 0;
				var starThresholdUp = _starThresholds [stars];
				// Equal neighbouring thresholds give a fraction of 1. For example, thresholds
				// 1000/2000/3000 and score 1500 give one star, a fraction of 0.5 and a fill of
				// 0.333 + 0.333 × 0.5 ≈ 0.4995.
				var fraction = starThresholdUp > starThresholdDown ? ((_value - starThresholdDown) / (float)(starThresholdUp - starThresholdDown)) : 1;
				var valueDown = stars > 0 ? _starPositions [stars - 1] : 0;
				var valueUp = _starPositions [stars];
				fillProgress = valueDown + (valueUp - valueDown) * fraction;
			}
			else{
				fillProgress = 1;
			}
			// The 0–1 fill is mapped into the bar's usable fill range.
			bar.fillAmount = Mathf.Lerp (minProgressBarFill, maxProgressBarFill, fillProgress);
			progressLabel.text = Alsanor.NumberUtils.NumberHelpers.FormatToBetterNumber(Alsanor.NumberUtils.NumberHelpers.FormatWithThousandsSeparator (_value, _thousandsSeparator));
		}
	}
}
