/*
 * Contract for the mission award screen: the mission list with its rewards, whether it shows the
 * daily missions, and its award and close actions as events.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMissionAwardView : IMediatableView
    {
        event Action onCancel;
        event Action<IReward, bool, IMissionConfig> onGetAward;
        event Action onRefreshMissionNum;
        event Action<bool> onEnableMap;

        bool isDailyMission { set; }

        void SetMissionList(IMissionConfigList missionConfigs, MissionData missionData, IRewardDic rewardDic, ILocalizationService localServiceParam);
    }
}
