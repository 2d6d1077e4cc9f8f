/*
 * Pre-level screen combining the wireable, mediatable and objectives view roles. Its events cover
 * start, cancel, avatar, dice and purchase actions, ad playback and serial prompts. Setters and
 * Set or Refresh methods push text, currency, stars, targets, avatar and difficulty state into it.
 * Buff selection also runs the other way: SetSkillItem supplies the items, and selectedBuff or
 * getSelectedBuff return the chosen ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Foundation;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;
using Spine;

namespace TorreDor
{
    public interface IPreStartView : IWireableView, IMediatableView, IObjectivesView
    {
        event Action onStart;
        event Action onCancel;
        event Action onAvatar;
        /// <summary>
        /// The only event here that carries a value, an int.
        /// </summary>
        event Action<int> onDice;
        event Action onBuyCurrency;
        event Action onBuyCoin;

        event Action onUpdateUI;
        event Action onSwitchAvatar;
        event Action onSerialRePre;
        event Action onSerialBoxPre;
        string titleText { set; }
        string buttonText { set; }
        string energyButtonText { set; }
        string energyAmountText { set; }
        string objectivesDescriptionText { set; }
        FacebookContainerView facebookContainer { get; }

        int energyAmount { set; }
        int avatarID { set; }
        string talkText { set; }
        string avatarSprite { set; }

        /// <summary>
        /// These four amounts can be read as well as written, unlike the other display values,
        /// which are write-only.
        /// </summary>
        int currency { get; set; }
        int castCurrency { get; set; }
        int coin { get; set; }
        int castCoin { get; set; }

        string itemdesc { get; set; }
        string switchBtText { set; }

        void SetStars(int stars);
        void SetFriendTargetScore(Sprite sprite, string text);

        void SetStarTarget(int currentStars, string text);

        void SetNoTarget();

        void SetUseEnergy(bool useEnergy);

        /// <summary>
        /// unlockItem is an int list passed with the current level number and a new-level flag.
        /// </summary>
        void SetSkillItem(List<Custem_Level_Item> skillItems,bool isNewLevel,int currLevel, List<int> unlockItem);
        List<int> selectedBuff { get; }
        List<int> getSelectedBuff();

        void SetBuffItem(Custem_Level_Item itemData);
        void RefreshShowAvatar(ICharacterInfo avatar, List<IAvatarItem> items, int miniID, IAvatarAnimation animation, int totalScoreUp);

        void RefreshShowAvatarTexture(ICharacterInfo avatar, int totalScoreUp);

        void SetMiniLevelsProgress(List<int> states);
        void SetAvatatBtn(bool visible);
        void BeginLevel();
        void OnEsc();

        void SetAdBtnState();
        event Action onVedioAdFinish;
        event Action onShowVedioAd;
        /// <summary>
        /// Takes an active flag plus the current date and an open date as separate DateTime values.
        /// </summary>
        void SetVedioAdActive(bool active, DateTime nowDate, DateTime openDate);
        void ConfirmShowVedioAd();

        bool isAdOpen { get; set; }
        string subTitle { set; }

        void RefreshView(int levelNum);

        event Action<string> onSNSShareTest;

        void SetDifficultyFlags(bool active);

        void SetBossFlags(bool active);

        /// <summary>
        /// icons are string names passed with the serial count and the reward, box and gold flags.
        /// </summary>
        void InitSerialVicBoutton(bool rewardPre, bool showBox, bool idGold , int serialCount, List<string> icons);

        void HideSerialVic();
    }
}
