/*
 * Builds the bulk reward list shown by MissionAwardMediator. SetMissionList must run before
 * GetAllAward, because GetAllAward reads the configs, mission data, reward dictionary and
 * localization that it stores. GetAllAward picks the daily or regular mission list by
 * isDailyMission and marks each claimable mission as state 2. It spawns a reward row for that
 * mission and raises onGetAward with showConfirm false, so the mediator credits it without a
 * dialog. Close goes through LockUI, so repeat presses within the lock time are ignored, and it
 * raises onCancel after a one-second delay.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
    public class MissionAwardView : MediatableView, IMissionAwardView
    {
        public GameObject rewardPrefab;

        public GameObject rewardNode;

        public UIGrid rewardGrid;

        public event System.Action onCancel;

        public event System.Action<IReward, bool, IMissionConfig> onGetAward;

        public event System.Action onRefreshMissionNum;

        public event System.Action<bool> onEnableMap;

        public bool isDailyMission { private get; set; }

        private IMissionConfigList missionConfigs;
        private MissionData missionData;
        private IRewardDic rewardDic;
        private ILocalizationService localService;

        const float BUTTON_CLICK_ANIMATION_TIME = 1f;
        const float BUTTON_CLICK_LOCK_TIME = 1f;

        public void SetMissionList(IMissionConfigList missionConfigs, MissionData missionData, IRewardDic rewardDic, ILocalizationService localServiceParam)
        {
            this.missionConfigs = missionConfigs;
            this.missionData = missionData;
            this.rewardDic = rewardDic;
            localService = localServiceParam;
        }



        public void GetAllAward()
        {
            // Clears the rows of an earlier call so they do not pile up.
            NGUITools.DestroyChildren(rewardGrid.transform);
            IList<IMissionConfig> missions;
            if (isDailyMission)
            {
                missions = missionConfigs.DailyMissionConfigs;
            }
            else
            {
                missions = missionConfigs.MissionConfigs;
            }

            int missionState = 0;
            int getCount = 0;
            for (int i = 0; i < missions.Count; i++)
            {
                IMissionConfig mission = missions[i];
                missionState = missionData.GetMissionData(mission.id);
                // In the value/1000 encoding that MissionItemView decodes, 1000 to 1999 is state
                // 1, the only state whose get button is active there. For example, 1004 is claimed
                // here, while 4 or 2004 is skipped.
                if (missionState >= 1000 && missionState < 2000)
                {
                    missionData.SetMissionState(mission.id, 2);
                    IReward reward;
                    GameObject rewardItemObj = NGUITools.AddChild(rewardGrid.gameObject, rewardPrefab);
                    rewardItemObj.SetActive(true);
                    MissionRewardItem rewardItem = rewardItemObj.GetComponent<MissionRewardItem>();
                    reward = rewardDic.GetItemByID(mission.packId);
                    // The reward's desc is replaced with its localized text before the row and the
                    // mediator receive the reward.
                    reward.desc = localService.GetText(reward.desc_key);
                    // Raised without a null check, so a handler must be subscribed before this
                    // runs.
                    onGetAward(reward, false, mission);
                    rewardItem.SetRewardInfo(reward, mission.missionName, mission);
                    getCount++;
                }
            }

            // With nothing claimed, the grid is not repositioned and no count refresh is raised.
            if (0 == getCount)
            {
                return;
            }

            rewardGrid.Reposition();
            onRefreshMissionNum();
        }

        public void Close()
        {
            // LockUI returns false until ResetInput runs one second later, so a second press
            // inside that window does nothing.
            if (!LockUI(BUTTON_CLICK_ANIMATION_TIME))
                return;

            StartCoroutine(DelayInvoke(new System.Action(()=>
                {
                    onCancel();
                    NGUITools.DestroyChildren(rewardGrid.transform);
                }), BUTTON_CLICK_ANIMATION_TIME));
        }

        public void UpOutBounds()
        {

        }

        // Do you want to execute the function after a specified time?  
        protected IEnumerator DelayInvoke(System.Action act, float delay = BUTTON_CLICK_ANIMATION_TIME)
        {
            yield return new WaitForSeconds(delay);
            if (act != null)
            {
                act();
            }
        }

        bool _isAcceptInput = true; //trick: NGUI ActiveAnimation跳转到Disable的那一帧，会触发Button，此时通过这个变量，屏蔽这一次。

        protected bool LockUI(float delayTime = BUTTON_CLICK_LOCK_TIME)  //lock the ui for a while. usually if the steam is longer than the timescale,  the ui will accept the  input.
        {
            if (_isAcceptInput == true)
            {
                _isAcceptInput = false;
                // Invoke calls ResetInput by name after delayTime, which reopens input unless
                // UnlockUI already did.
                Invoke("ResetInput", delayTime);
                return true;
            }
            else
                return false;
        }

        protected void UnlockUI()    //unlock the ui manually.
        {
            _isAcceptInput = true;
        }

        void ResetInput()
        {
            _isAcceptInput = true;
        }
    }
}
