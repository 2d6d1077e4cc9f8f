/*
 * Shows the defeat popup. Refresh picks the Spine character at avatar_index and starts its losing
 * animation frozen, then ShowAvatar unfreezes it after delay_time. OnDisable rewinds and hides the
 * character so the next showing starts from the beginning. Retry and quit lock the UI, then raise
 * their events through a 0.2 second delayed coroutine.
 */
using UnityEngine;
using System;
using Spine;
using Spine.Unity;

namespace TorreDor
{
    /// <summary>
    /// Defeat 弹框
    /// </summary>
    public class DefeatView : WireableView, IDefeatView
    {
        public CurveLabel title;
        public SkeletonAnimation[] movieClips;
        /// <summary>
        /// Holds the clip chosen by the last Refresh; it is null before that and after OnDisable,
        /// and ShowAvatar checks for that.
        /// </summary>
        SkeletonAnimation mc;
        public UILabel defeatTipLabel;

        //显示鱼币
        public UILabel eventCoinLabel;
        public UITexture eventCoinTexture;
        public GameObject eventCoinObj;

        #region IDefeatView
        public event Action onRetry;
        public event Action onQuit;

        public string objectivesDescriptionText { private get; set; }
        /// <summary>
        /// Kept until Refresh writes it to the curved title.
        /// </summary>
        public string titleText { private get; set; }
        public string bubbleText { private get; set; }
        public string buttonText { private get; set; }
        public string defeatTip { set => defeatTipLabel.text = value; }
        public int avatar_index { get; set; }
        #endregion

        public void SetEventCoin(bool isVisible, int num, string spriteName)
        {
            eventCoinObj.SetActive(isVisible);
            // The count is written even when the coin group is hidden.
            eventCoinLabel.text = num.ToString();

            // The texture is loaded only when the group is shown, by appending spriteName to the
            // event_huobi folder.
            if (isVisible)
            {
                Texture2D tex2D = calmefen.ResourcesEx.LoadResourcesOrLocal<Texture2D>("Materials/event_huobi/" + spriteName);
                eventCoinTexture.mainTexture = tex2D;
            }
        }

        public void OnEsc()
        {
            OnClose();
        }

        public override void Refresh()
        {
                title.SetText(titleText);
                mc = movieClips[avatar_index];
                mc.gameObject.SetActive(true);
                // TimeScale 0 holds lose_start on its first frame until ShowAvatar sets it back to
                // 1, so with the default 0.8 the avatar stays still for 0.8 seconds.
                mc.state.TimeScale = 0;
                var track = mc.state.SetAnimation(0, "lose_start", false);
                var endTime = track.EndTime;
                // lose_loop is queued with lose_start's end time as its delay, so the start plays
                // once and then loops.
                mc.state.AddAnimation(0, "lose_loop", true, endTime);
                // Invoke finds ShowAvatar by this string, so renaming that method stops the
                // unfreeze without a compile error.
                Invoke("ShowAvatar", delay_time);
        }

        /// <summary>
        /// 避免调帧率滚动时间后，启动时动画与spine不同步，启动前将时间归0
        /// </summary>
        private void OnDisable()
        {
            if (mc != null)
            {
                mc.gameObject.SetActive(false);
                // Clearing mc afterwards makes a ShowAvatar still pending from Invoke do nothing.
                mc.state.SetAnimation(0, "lose_start", false).Time = 0F;
                mc = null;
            }
        }

        /// <summary>
        /// 显示失败弹窗上的头像
        /// </summary>
        public void ShowAvatar()
        {
            if (mc != null)
            {
                mc.state.TimeScale = 1;
            }
        }

        public void OnRetry()
        {
            if (onRetry != null)
            {
                NGUIMask.CurrentInstance.LockUI(1);
                StartCoroutine(DelayInvoke(onRetry, 0.2f));
            }
        }

        public void OnClose()
        {
            // StartCoroutine cannot run on an inactive object, so Esc or close while the popup is
            // hidden is ignored.
            if (onQuit != null && gameObject.activeInHierarchy)
            {
                NGUIMask.CurrentInstance.LockUI(1);
                StartCoroutine(DelayInvoke(onQuit, 0.2f));
            }
        }

        void OnDestroy()
        {
            ResourcesReloadManager.RemoveAllGafMovies(gameObject);
        }

        /// <summary>
        /// Seconds between Refresh and the unfreeze; being public and serialized, the inspector
        /// value overrides 0.8.
        /// </summary>
        public float delay_time = 0.8f;

    }
}
