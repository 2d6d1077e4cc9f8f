/*
 * One mission row of the activity reward screen: the mission text, its progress, the reward icon
 * and count, and by the mission's state (ActivityRewardMissionData: 0 running, 1 finished and
 * waiting for its reward, 2 and up rewarded) the get button or the done mark. The get button calls
 * back with the row's config.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class ActivityRewardItem : MonoBehaviour
    {
        public UILabel descLabel;
        public UILabel progressLabel;
        public UISprite rewardIcon;
        public UILabel rewardLabel;
        public GameObject getButton;
        public GameObject doneMark;

        private NewActivityItemConfig _config;
        private Action<NewActivityItemConfig> _onGet;

        public void Set(NewActivityItemConfig config, ILocalizationService local, IRewardDic rewdic, ActivityRewardMissionData missionData, Action<NewActivityItemConfig> onGet)
        {
            _config = config;
            _onGet = onGet;
            descLabel.text = string.IsNullOrEmpty(config.desc) ? "" : local.GetText(config.desc, config.levelCount, config.star);

            int state = missionData.GetMissionState(config.id);
            int param = missionData.GetMissionParam(config.id);
            int target = config.levelCount;
            progressLabel.text = (state >= 1 ? target : Math.Min(param, target)) + "/" + target;

            IReward reward = rewdic.GetItemByID(config.rewardCount);
            if (reward != null)
            {
                if (!string.IsNullOrEmpty(reward.icon))
                {
                    rewardIcon.spriteName = reward.icon;
                }
                rewardLabel.text = "x" + reward.num;
            }
            else
            {
                rewardLabel.text = "";
            }

            NGUITools.SetActive(getButton, state == 1);
            NGUITools.SetActive(doneMark, state >= 2);
        }

        public void OnGet()
        {
            if (_onGet != null)
            {
                _onGet(_config);
            }
        }
    }
}
