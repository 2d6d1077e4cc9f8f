/*
 * View contract for the main avatar screen. The view raises events for tab changes, back, fight,
 * cancel, gacha, getting a mini character, changing the shown avatar, application quit and
 * score-up requests. The caller pushes data back through the Refresh methods for the shown avatar,
 * its detail and mini, the avatar list, the fight button and the tab bar. SetState,
 * SetMiniAnimation and SetScoreUp adjust display state, and InitBackpack takes the user and the
 * localization service.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor {
     public interface IAvatarView : IWireableView, IMediatableView {
        event Action<int> onTabChange;
        event Action onBack;
        event Action onFight;
        event Action onCancel;
        event Action onGacha;
        event Action<IMiniChar> onGetMiniChar;
        event Action<int> onRefreshShowAvatar;
        event Action onApplicationQuit;
        event Action<int, System.Collections.Generic.List<int>> onGetScoreUp;
        void InitBackpack(IUser user, ILocalizationService localization);
        void RefreshShowAvatar(ICharacterInfo avatar, System.Collections.Generic.List<int> items, int miniID, IAvatarAnimation animation, bool isFullSet);
        void RefreshShowAvatarDetail(ICharacterInfo avatar, ISkill avatarSkill, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<IAvatarItem, bool>> items, ILocalizationService localService, int newItemID, bool isGotMini, System.Collections.Generic.List<IBuff> buffs);
        void RefreshMiniAvatar(IMiniChar miniChar, ISkill skill, bool isMiniGot);
        /// <summary>
        /// RefreshAvatars takes the avatars as avatar-flag pairs, two dictionaries keyed by int
        /// (one of item lists, one of animations), the selected avatar, a skill, and an int list
        /// named isGotMini.
        /// </summary>
        void RefreshAvatars(System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<ICharacterInfo, bool>> avatars, System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<IAvatarItem>> avatar_items_map, System.Collections.Generic.Dictionary<int, IAvatarAnimation> avatar_animation_map, int selectAvatar, ISkill skill, System.Collections.Generic.List<int> isGotMini);
        void RefreshFightBtn(bool canFight);
        /// <summary>
        /// The tab bar is refreshed in three separate calls: the avatars and open types, which tab
        /// is active, and which types are new.
        /// </summary>
        void RefreshAvatarTabBar(int currentAvatarType, System.Collections.Generic.List<ICharacterInfo> nakedAvatars, System.Collections.Generic.List<int> openAavatarTypes);
        void RefreshRecommandAvatarView(int currentAvatarType, int recommdAvatarType);
        void RefreshAvatarTabBarActive(int activeAvatar, int currentTabAvatar);
        void RefreshAvatarTabBarNew(int currentAvatarType, System.Collections.Generic.List<int> newAvatarType);
        void UnlockEntry(IUnlockConfigList config, int curr_level);

        void SetState(int state);
        void SetMiniAnimation(int miniID, bool state);
        /// <summary>
        /// SetScoreUp takes a total plus normal, skill and charge parts as separate ints.
        /// </summary>
        void SetScoreUp(int total, int normal, int skill, int charge);
        void CleanGAF();
        void OnEsc();
        void OnShow();
        void SetAvatarName(string name, string theme);
    }
}
