/*
 * Avatar gacha screen paid in avatar hearts. It holds the heart count and cost, shows avatars,
 * score-up levels and gacha results, and raises events for completion, shortfall, ad playback, new
 * items, refreshes and announcement panels. Results arrive in two forms: RefreshGachaEnd for an
 * IAvatarItem, and RefreshGachaEnd_Mini for an IMiniChar with its ISkill. Both take an optional
 * callback that defaults to null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Foundation;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface ISendHeartAvatarView : IWireableView , IMediatableView
    {
        event Action onCancel;
        event Action onGachaDone;
        event Action onNotEnoughHeart;
        event Action onVedioAdFinish;
        event Action onShowVedioAd;
        event Action checkHasNewItem;
        event Action<string> onRefreshAvatar;
        event Action onRefreshScoreUp;
        event Action<GameObject,AnnouncementItem> onSetAnnouncementPanel;

        int avatarHeart { get; set; }
        int cost { get; set; }
        string heartText { set; }
        bool isNewItem { get; set; }
        bool isNewAvatar { get; set; }

        IAvatarAnimationList avatarAnimationList { get; set; }
        IAudioService audioService { get; set; }
        /// <summary>
        /// Takes an int state together with an Action to invoke as doneAction.
        /// </summary>
        void SetState(int state, Action doneAction);
        void SetSellUp(bool all_out);
        void RefreshAvatar(ICharacterInfo avatar,List<int> items, int miniID, IAvatarAnimation animation);

        /// <summary>
        /// Takes old and new level lists, the same shape as the oldScoreLevel and newScoreLevel
        /// properties.
        /// </summary>
        void RefreshScoreUp(List<int> oldlevel, List<int> newLevel);

        /// <summary>
        /// Four flags for new item, new avatar, delayed exchange and full set.
        /// </summary>
        void RefreshAvatarScorePanel(bool isNewItem,bool isNewAvatar,bool isDelayShowExchange,bool isFullset);

        List<int> oldScoreLevel { get; set; }
        List<int> newScoreLevel { get; set; }
        string themeName { set; }
        string activityThemeName { set; }
        string activityTimeString { set; }

        void OnEsc();
        /// <summary>
        /// Adds a timesOut flag beyond the pre-start view's SetVedioAdActive signature.
        /// </summary>
        void SetVedioAdActive(bool active, DateTime nowDate, DateTime openDate, bool timesOut);
        void RefreshGachaEnd(bool isExist, IAvatarItem item, string itemName, bool isNewAvatar ,int avatarID,string itemDesc,string newAvatarThemeName,Action doneCbk = null);
        void RefreshGachaEnd_Mini(bool isExist, IMiniChar item, ISkill skill, string itemName, bool isNewAvatar , int avatarID, string itemDesc,string newAvatarThemeName, Action doneCbk = null);
    }
}
