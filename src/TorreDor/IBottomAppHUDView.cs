/*
 * Contract for the app's bottom HUD bar. It raises one parameterless event per button or finished
 * flow, such as inbox, shops, gacha, avatar, missions, puzzle, friends, settings, event entry and
 * exit, ranking, rewards, video ads, offer wall and keep-online reward. Callers push state into it
 * through Set, Refresh, Show and Unlock methods. Only eventShopCurrency and keepOnlineNewDay can
 * be read back. Several entries are configured from activity configs.
 */
using System;
using GAF.Core;
using Alsanor.Strange.Mediators;
using Alsanor.Utils.Math;

namespace TorreDor
{
    public interface IBottomAppHUDView : IWireableView, IMediatableView
    {
        int eventShopCurrency { get; set; }
        bool keepOnlineNewDay { get; set; }
        event Action onShowInbox;
        event Action onShowBoostShop;
        event Action onGacha;
        event Action onEventGacha;
        event Action onAvatar;
        event Action onMission;
        event Action onPuzzle;
        event Action onFriend;
        event Action onSetting;
        event Action onEventIn;
        event Action onEventOut;
        event Action onEventShop;
        event Action onJumpTheme;
        event Action onClickDiamondPackagesShopCallBack;
        event Action onOfficialRank;
        event Action onActivityReward;
        event Action onVedioAdFinish;
        event Action onShowVedioAd;
        event Action onShowOfferWall;
        event Action onOfferWallFinish;
        event Action onGetKeepOnlineReward;
        /// <summary>
        /// Takes the current and opening DateTime plus a times-out flag, so the view receives raw
        /// times rather than a single on/off state.
        /// </summary>
        void SetVedioAdActive(bool active, DateTime nowDate, DateTime openDate,bool timesOut);
        /// <summary>
        /// Takes activity, active and button-enable flags separately, then total and current second
        /// counts and two icon names.
        /// </summary>
        void SetKeepOnlineState(bool activity, bool active, bool btnEnable, int totalSecond, int currentSecond,string icon,string btnIcon);       

        void ConfirmShowVedioAd();

        /// <summary>
        /// Entries are unlocked against an IUnlockConfigList for the given current level.
        /// </summary>
        void UnlockEntry(IUnlockConfigList config, int curr_level);
        void SetStarNum(int starNum, IThemeLevel theme, int startLevel);
        void SetAvatarTip(bool visible);
        void RefreshMissionNum(int num);
        void RefreshActivityMissionNum(int num);
        void RefreshUniteBubble(bool value);
        void SetAvatar(string icon);
        void ShowGachaTip(bool show);
        void SetActivity(IActivityConfig activity);
        /// <summary>
        /// The puzzle badge takes separate flags and counts for all new items and main ones, plus a
        /// share-award flag.
        /// </summary>
        void SetPuzzleNew(bool hasNew, bool hasMainNew, bool hasShareAward, int newCount, int mainNewCount);

        void SetEventBt(bool isInEvent);
        void SetEventNew(bool hasNew);
        void SetEventNewOpen(bool hasNew);
        void SetDiamondPackagesShop(bool isOpened, bool shouldShowSale);
        void SetSendAvatarHeart(bool isOpened);
        void SetEventShopActivity(IActivityConfig activity);
        void SetOfficialRankActivity(IActivityConfig activity, bool isInActivity);
        void SetEventShopIcon(int icon);
        void ChangeAvatarBg(int themeID);
        /// <summary>
        /// Unlike SetEventBt, this also takes an INewActivityConfigList.
        /// </summary>
        void SetVideoAdBt(bool isInEvent, INewActivityConfigList newActivityConfigList);
        void ShowKeepOnlineTip(bool value);
    }
}
