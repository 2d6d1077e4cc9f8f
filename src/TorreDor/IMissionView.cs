/*
 * Contract for the mission screen: its tabs, the mission list with the rewards and the paycheck
 * and total collect rows, the texts the rows use, and the award and link actions as events.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMissionView : IWireableView, IMediatableView
    {
        event Action onCancel;
        event Action<IReward, bool, IMissionConfig> onGetAward;
        event Action<PayCheckItemConfig> onGetPaycheckAward;
        event Action<TotalCollectItemConfig> onGetCollectAward;
        event Action<TotalCollectItemConfig, int> onAddDiamondCollect;
        event Action onRefreshMissionNum;
        event Action onMission;
        event Action<bool> onEnableMap;
        event Action<int> onGetAllAward;
        event Action<IMissionConfig> onLinkClick;

        string timeTitleStr { set; }
        string progressStr { set; }
        string missionAwardStr { set; }

        void OnEsc();
        void RefreshTotalCollect();
        void InitTabs(IPayCheckActivityConfigList payConfigList, ITotalCollectActivityConfigList totalCollectList, IActivityConfig activity, ILocalizationService local);
        void SetMissionList(IMissionConfigList missionConfigs, MissionData missionData, PayCheckMissionData paycheckdata, TotalCollectMissionData collectdata, IRewardDic rewardDic, ILocalizationService localServiceParam);
        void RefreshDailyMissionNum(int num);
    }
}
