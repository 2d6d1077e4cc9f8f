/*
 * One row of a charge or cost mission list. SetMissionInfo shows the mission's tip, its progress
 * towards the price and its rewards, from the stored value (state = value / 1000000: 0 running,
 * 1 reward waiting, 2 reward taken; progress = value % 1000000). The get button is live only
 * while the reward waits; a press locks the interface and, after the button animation, hands the
 * mission and its rewards to getAward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class PayCheckMissionItemView : MonoBehaviour
    {
        private const int STATE_BASE = 1000000;

        public UILabel desc;
        public UILabel goalLabel;
        public UISprite progress;
        public UISprite[] rewardIcons;
        public UILabel[] rewardNums;
        public GameObject getBt;
        public UILabel getLabel;
        public UILabel completeLabel;

        public Action<PayCheckItemConfig, List<IReward>> getAward;

        private PayCheckItemConfig _config;
        private List<IReward> _rewards;

        public void SetMissionInfo(PayCheckItemConfig config, int missionData, List<IReward> rewards)
        {
            _config = config;
            _rewards = rewards;
            missionData = Mathf.Max(0, missionData);
            int state = missionData / STATE_BASE;
            int param = missionData % STATE_BASE;

            desc.text = config.tipstring;
            goalLabel.text = Mathf.Min(param, config.price) + "/" + config.price;
            progress.fillAmount = config.price > 0 ? Mathf.Clamp01((float)param / config.price) : 1f;
            for (int i = 0; i < rewardIcons.Length; i++)
            {
                IReward reward = i < rewards.Count ? rewards[i] : null;
                rewardIcons[i].gameObject.SetActive(reward != null);
                if (reward != null)
                {
                    rewardIcons[i].spriteName = reward.icon;
                }
                if (i < rewardNums.Length)
                {
                    rewardNums[i].gameObject.SetActive(reward != null);
                    rewardNums[i].text = reward != null ? "x" + reward.num : "";
                }
            }
            getBt.SetActive(state > 0);
            getLabel.gameObject.SetActive(state == 1);
            completeLabel.gameObject.SetActive(state == 2);
        }

        public void OnGetAward()
        {
            if (getAward == null)
            {
                return;
            }
            if (!NGUIMask.CurrentInstance.LockUI(1f))
            {
                return;
            }
            StartCoroutine(DelayGetAward());
        }

        private IEnumerator DelayGetAward()
        {
            yield return new WaitForSeconds(0.4f);
            if (getAward != null)
            {
                getAward(_config, _rewards);
            }
        }
    }
}
