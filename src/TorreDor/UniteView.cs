/*
 * The popup a mission row's link opens from the mission screen: the mission's name and
 * description with its reward (icon and count). The link button raises onLinkTo (the mediator
 * closes this popup and the mission screen behind it); the close button raises onClose.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class UniteView : WireableView, IUniteView
    {
        public event Action onClose;
        public event Action onLinkTo;

        public UILabel titleLabel;
        public UILabel descLabel;
        public UISprite rewardIcon;
        public UILabel rewardNumLabel;

        public void SetContext(IMissionConfig missionConfig, IReward reward, string description)
        {
            titleLabel.text = missionConfig.missionName;
            descLabel.text = description;
            rewardIcon.spriteName = reward.icon;
            rewardNumLabel.text = "x" + reward.GetMissionRewardNum(missionConfig);
        }

        public void OnLinkTo()
        {
            if (LockUI() && onLinkTo != null)
            {
                onLinkTo();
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
