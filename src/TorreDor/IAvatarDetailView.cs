/*
 * View contract for the avatar detail screen. It raises cancel, get-mini-character, show-avatar,
 * previous and next events. The caller refreshes the shown avatar with its items and animation,
 * the item list with a flag per item, the mini character and its skill, and which of the previous
 * and next buttons are on.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor {
     public interface IAvatarDetailView : IWireableView, IMediatableView {
        event Action onCancel;
        event Action<IMiniChar> onGetMiniChar; 
        event Action<int> onRefreshShowAvatar;
        event Action onPre;
        event Action onNext;
        void RefreshShowAvatar(ICharacterInfo avatar, System.Collections.Generic.List<IAvatarItem> items, IAvatarAnimation animation);
        void RefreshShowAvatarDetail(ICharacterInfo avatar, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<IAvatarItem, bool>> items);
        void RefreshMiniAvatar(IMiniChar miniChar, ISkill skill, bool isAvaliable, bool isMiniGot);
        void RefreshBtns(bool pre, bool next);
    }
}
