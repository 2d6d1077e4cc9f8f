/*
 * Puzzle screen, set up in one call from the user, mission list, rewards, settings, UI flow,
 * activity config and local mail. Later calls update it with event state and share gift refreshes.
 * Its events report close, share, award claims with a bool, and SNS shares with two strings and an
 * int.
 */
using System;
using UnityEngine;
using Alsanor.Foundation;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IPuzzleView : IWireableView, IMediatableView
    {
        event Action onClose;
        event Action onShare;
        event Action<bool> onGetAward;
        event Action<string, string, int> onSNSShare;

        ILocalizationService localizationService { get; set; }

        void InitPuzzleView(IUser user, IPuzzleMissionConfigList missionConfigList, IRewardDic rewardDic, ISettings settings, IUIFlow uiFlow, IActivityConfig activityConfig, ILocalMailDic localMail);

        void SetEvent(bool isEventOn, int eventLevel, bool isOnEventMap);

        void UpdateShareGift();
        void SwitchTo(GameObject node);
    }
}
