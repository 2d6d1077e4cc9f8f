/*
 * One row of the total collect mission list. SetMissionInfo shows the mission's tip, its progress
 * towards the number to collect (the price) and its reward, from the stored value (state = value
 * / 1000000: 0 running, 1 reward waiting, 2 reward taken; progress = value % 1000000). Only the
 * first running row (isFirstNoIOS) offers to finish the mission for diamonds. A press on the get
 * button locks the interface and, after the button animation, hands the mission and its reward to
 * getAward; a press on the diamond button hands the mission and its diamond price to addDiamond.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TorreDor
{
    public class TotalCollectMissionItemView : MonoBehaviour
    {
        private const int STATE_BASE = 1000000;

        public UILabel desc;
        public UILabel goalLabel;
        public UISprite progress;
        public UISprite rewardIcon;
        public UILabel rewardNum;
        public GameObject getBt;
        public GameObject diamondBt;
        public UILabel diamondLabel;

        public Action<TotalCollectItemConfig, IReward> getAward;
        public Action<TotalCollectItemConfig, int> addDiamond;

        private TotalCollectItemConfig _config;
        private IReward _reward;

        public void SetMissionInfo(TotalCollectItemConfig config, int missionData, IReward reward, bool isFirstNoIOS)
        {
            _config = config;
            _reward = reward;
            missionData = Mathf.Max(0, missionData);
            int state = missionData / STATE_BASE;
            int param = missionData % STATE_BASE;

            desc.text = config.tipstring;
            goalLabel.text = Mathf.Min(param, config.price) + "/" + config.price;
            progress.fillAmount = config.price > 0 ? Mathf.Clamp01((float)param / config.price) : 1f;
            if (reward != null)
            {
                rewardIcon.spriteName = reward.icon;
                rewardNum.text = "x" + reward.num;
            }
            getBt.SetActive(state > 0);
            diamondBt.SetActive(state == 0 && isFirstNoIOS);
            diamondLabel.text = config.diamond.ToString();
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

        public void OnAddDiamond()
        {
            if (addDiamond != null)
            {
                addDiamond(_config, _config.diamond);
            }
        }

        private IEnumerator DelayGetAward()
        {
            yield return new WaitForSeconds(0.4f);
            if (getAward != null)
            {
                getAward(_config, _reward);
            }
        }
    }
}
