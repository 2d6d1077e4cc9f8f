/*
 * Receives level-node taps, replays the tapped node's selection animation and raises
 * onLevelClicked with a zero-based level index. _levelSelected is set and cleared around the
 * synchronous event call, so it only blocks a tap raised from inside a handler.
 * OnUnlockAnimationFinished clears the guard before raising onUnlockAnimationFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class WorldMapRoot_New : MonoBehaviour
    {
        /// <summary>
        /// Wait used by SendSelectionEventDelayed before it raises the event and clears the guard.
        /// </summary>
        private const float SELECTION_DELAY = 0.45f;

        private bool _levelSelected;
        private float _lastTapTimestamp;
        private Coroutine _clickAnimationRoutine;
        private WorldMapLevelView_New _clickAnimationView;

        public event Action<int> onLevelClicked;
        public event Action onUnlockAnimationFinished;

        private void OnUnlockAnimationFinished()
        {
            AllowInteraction();
            if (onUnlockAnimationFinished != null)
            {
                onUnlockAnimationFinished();
            }
        }

        public void OnLevelClick(WorldMapLevelView_New levelView)
        {
            // Stops the running animation and disables its Animation, so only the latest tapped
            // node animates.
            if (_clickAnimationRoutine != null)
            {
                StopCoroutine(_clickAnimationRoutine);
                if (_clickAnimationView != null)
                {
                    _clickAnimationView.clickAnimation.enabled = false;
                }
            }
            _clickAnimationView = levelView;
            // The animation starts before the guard is checked, so blocked taps still animate.
            _clickAnimationRoutine = StartCoroutine(DelayDisableClickAnimation(levelView));

            if (!_levelSelected && levelView != null)
            {
                BlockInteraction();
                if (onLevelClicked != null)
                {
                    // A node with levelIndex 12 reports 11.
                    onLevelClicked(levelView.levelIndex - 1);
                }
                AllowInteraction();
                DefaultButton.audioService.Play(AudioId.NeutralButtonReal, true);
            }
        }

        #region 玩家进入关卡后需要延迟调用 播放点击动画
        IEnumerator DelayDisableClickAnimation(WorldMapLevelView_New levelView)
        {
            // Enable, wait one frame, play, then disable after 0.8 s.
            levelView.clickAnimation.enabled = true;
            yield return new WaitForEndOfFrame();
            levelView.clickAnimation.Play("node_selectedAnimation");
            yield return new WaitForSeconds(0.8f);
            //此处不可以直接设置不可用 不然下次调用的时候 动画无效
            levelView.clickAnimation.enabled = false;
        }
        #endregion

        private IEnumerator SendSelectionEventDelayed(int index)
        {
            yield return new WaitForSeconds(SELECTION_DELAY);
            if (onLevelClicked != null)
            {
                onLevelClicked(index);
            }

            AllowInteraction();
        }

        private void BlockInteraction()
        {
            _levelSelected = true;
        }

        private void AllowInteraction()
        {
            _levelSelected = false;
        }
    }
}
