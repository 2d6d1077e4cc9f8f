/*
 * Holds score-display fields like those of ScoreView: star views, bar, fill limits, star
 * positions, value, target, stars and thresholds. No methods are shown, so nothing here reads or
 * writes these fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TorreDor
{
    public class ScoreViewAnimation : MonoBehaviour
    {
        public UILabel progressLabel;

        public StarView[] starViews;

        public UISprite bar;

        public float maxStarPosition;

        public float minProgressBarFill;

        public float maxProgressBarFill;
        
        IList<float> _starPositions = new List<float>() { 0.333f, 0.666f, 1.0f };

        private const float secondsToFillTheWholeBar = 8;

        private const int starCount = 3;

        private int _value;

        private int _targetValue;

        private int _stars;

        private string _thousandsSeparator;

        private IList<int> _starThresholds;
    }
}
