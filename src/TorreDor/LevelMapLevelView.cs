/*
 * A level node of a level map; levelIndex is the level's number, counted from 1 as on the map. When
 * it starts it shows the number and reports itself through onInitialized. The node's
 * animator shows its state ("state": 0 locked, 1 to 3 stars, 4 current level, 5 stars flying in):
 * SetCurrentLevel works the state out from the map's current level (a node past the last level
 * shows locked), SetCurrentStars and DirectSetStars set it, and PlayIndexAnimation flies the stars
 * in before showing them. The node's background GAF movies can be looped, stopped or removed.
 */
using System;
using System.Collections;
using Alsanor.Strange.Mediators;
using GAF.Core;
using UnityEngine;

namespace TorreDor
{
    public class LevelMapLevelView : MediatableView, ILevelMapLevelView
    {
        public const int Locked = 0;
        public const int Current = 4;
        public const int Flying = 5;

        private const string STATE = "state";
        private const float FLY_TIME = 0.5f;

        public UILabel label;
        public Animator animator;
        public GameObject[] backgroundGafs;

        public event Action<LevelMapLevelView> onInitialized;

        private int _levelCount = int.MaxValue;
        private int _state;

        public virtual LEVEL_TYPE nodeType
        {
            get { return LEVEL_TYPE.NORMAL; }
        }

        public int levelIndex { get; set; }

        public bool isLastLevel { get; set; }

        public bool isTestVersion { get; set; }

        protected override void Start()
        {
            base.Start();
            if (label != null)
            {
                label.text = levelIndex.ToString();
            }
            if (onInitialized != null)
            {
                onInitialized(this);
            }
        }

        public void SetLevelCount(int levelCount)
        {
            _levelCount = levelCount;
        }

        public void SetCurrentLevel(int newLevel)
        {
            SetCurrentLevel(newLevel, _state >= 1 && _state <= 3 ? _state : 1);
        }

        public void SetCurrentLevel(int newLevel, int newStars)
        {
            if (levelIndex > _levelCount || levelIndex > newLevel)
            {
                SetCurrentStars(Locked);
            }
            else if (levelIndex == newLevel)
            {
                SetCurrentStars(Current);
            }
            else
            {
                SetCurrentStars(newStars);
            }
        }

        public void SetCurrentStars(int newState)
        {
            _state = newState;
            if (animator != null)
            {
                animator.enabled = true;
                animator.SetInteger(STATE, newState);
            }
        }

        public void DirectSetStars(int newState)
        {
            StopAllCoroutines();
            SetCurrentStars(newState);
        }

        public void PlayIndexAnimation(int starIndex)
        {
            StopAllCoroutines();
            StartCoroutine(FlyStars(Mathf.Max(1, starIndex)));
        }

        public void ClearBackGroundGaf(int i)
        {
            if (backgroundGafs != null && i >= 0 && i < backgroundGafs.Length)
            {
                ResourcesReloadManager.RemoveAllGafMovies(backgroundGafs[i]);
            }
        }

        /// <summary>
        /// Plays the background movies (loop above 0) or stops them on their first frame.
        /// </summary>
        public void SetAnimationLoop(int loop)
        {
            foreach (GAFMovieClip clip in GetComponentsInChildren<GAFMovieClip>(true))
            {
                if (loop > 0)
                {
                    clip.gotoAndPlay(1);
                }
                else
                {
                    clip.gotoAndStop(1);
                }
            }
        }

        private IEnumerator FlyStars(int stars)
        {
            SetCurrentStars(Flying);
            yield return new WaitForSeconds(FLY_TIME);
            SetCurrentStars(stars);
        }
    }
}
