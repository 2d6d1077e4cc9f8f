/*
 * The ad selection popup: the video ad button (with the time left until the next ad when it is not
 * open yet, and a confirm step before the ad plays), the offer wall button and the keep-online
 * reward with its progress. The button handlers raise onShowVedioAd (after ConfirmShowVedioAd),
 * onShowOfferWall, onGetKeepOnlineReward and onClose; the ad callbacks (OnVedioAdFinished,
 * OnOfferWallFinished) raise onVedioAdFinish and onOfferWallFinish.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class AdSelectView : WireableView, IAdSelectView
    {
        public event Action onClose;
        public event Action onVedioAdFinish;
        public event Action onShowVedioAd;
        public event Action onShowOfferWall;
        public event Action onOfferWallFinish;
        public event Action onGetKeepOnlineReward;

        public GameObject vedioAdGroup;
        public UIButton vedioAdButton;
        public UILabel vedioAdCD;
        public GameObject vedioConfirmGroup;

        public GameObject keepOnlineGroup;
        public UIButton keepOnlineButton;
        public UISprite keepOnlineProgress;
        public UILabel keepOnlineLabel;

        protected override void Awake()
        {
            NGUITools.SetActive(vedioConfirmGroup, false);
        }

        /// <summary>
        /// The ad can be watched from openDate on; before that the button is off and shows the time
        /// left (hours:minutes).
        /// </summary>
        public void SetVedioAdActive(bool active, DateTime nowDate, DateTime openDate)
        {
            NGUITools.SetActive(vedioAdGroup, active);
            bool open = nowDate >= openDate;
            vedioAdButton.isEnabled = active && open;
            NGUITools.SetActive(vedioAdCD.gameObject, active && !open);
            if (!open)
            {
                TimeSpan left = openDate - nowDate;
                vedioAdCD.text = (int)left.TotalHours + ":" + left.Minutes.ToString("00");
            }
        }

        public void SetKeepOnlineState(bool active, bool btnEnable, int totalSecond, int currentSecond)
        {
            NGUITools.SetActive(keepOnlineGroup, active);
            keepOnlineButton.isEnabled = btnEnable;
            keepOnlineProgress.fillAmount = totalSecond > 0 ? Mathf.Clamp01((float)currentSecond / totalSecond) : 1f;
            int left = Math.Max(0, totalSecond - currentSecond);
            keepOnlineLabel.text = (left / 60).ToString("00") + ":" + (left % 60).ToString("00");
        }

        public void OnShowVedioAd()
        {
            if (LockUI())
            {
                NGUITools.SetActive(vedioConfirmGroup, true);
            }
        }

        public void ConfirmShowVedioAd()
        {
            NGUITools.SetActive(vedioConfirmGroup, false);
            if (onShowVedioAd != null)
            {
                onShowVedioAd();
            }
        }

        public void OnCancelVedioAd()
        {
            NGUITools.SetActive(vedioConfirmGroup, false);
        }

        public void OnVedioAdFinished()
        {
            if (onVedioAdFinish != null)
            {
                onVedioAdFinish();
            }
        }

        public void OnShowOfferWall()
        {
            if (LockUI() && onShowOfferWall != null)
            {
                onShowOfferWall();
            }
        }

        public void OnOfferWallFinished()
        {
            if (onOfferWallFinish != null)
            {
                onOfferWallFinish();
            }
        }

        public void OnGetKeepOnlineReward()
        {
            if (LockUI() && onGetKeepOnlineReward != null)
            {
                onGetKeepOnlineReward();
            }
        }

        public void OnClose()
        {
            if (LockUI() && onClose != null)
            {
                onClose();
            }
        }
    }
}
