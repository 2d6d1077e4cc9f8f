/*
 * Contract for the screen before a mini level starts: its texts, stars, energy and currencies,
 * objectives, skill items and chosen buffs, the avatar shown, with its actions as events.
 */
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    /// <summary>
    /// Contract for the screen shown before a mini level starts: a mediator pushes texts, stars,
    /// energy, currencies, objective progress, skill items and the avatar in through setters, reads
    /// back the chosen buffs and item description, and reacts to its start, cancel, avatar, dice,
    /// purchase and update events.
    /// </summary>
    public interface IMiniPreStartView : IWireableView, IMediatableView
    {
        event Action onStart;
        event Action onCancel;
        event Action onAvatar;
        event Action onSwitchAvatar;
        event Action<int> onDice;
        event Action onBuyCurrency;
        event Action onBuyCoin;
        event Action onUpdateUI;

        string switchBtText { set; }
        string energyAmountText { set; }
        int energyAmount { set; }
        string titleText { set; }
        string buttonText { set; }
        string energyButtonText { set; }
        string talkText { set; }
        int avatarID { set; }
        string avatarSprite { set; }
        string objectivesDescriptionText { set; }
        string itemdesc { get; set; }
        IList<ObjectiveProgress> progress { set; }
        /// <summary>
        /// Coin and currency amounts, with their cast values, can be read back as well as set,
        /// unlike the write-only text members above.
        /// </summary>
        int coin { get; set; }
        int castCoin { get; set; }
        int currency { get; set; }
        int castCurrency { get; set; }

        void OnEsc();
        void OnShow();
        void SetStars(int stars);
        void SetUseEnergy(bool useEnergy);
        /// <summary>
        /// Reads back the buffs chosen on the screen as a list of ints.
        /// </summary>
        List<int> getSelectedBuff();
        void SetSkillItem(List<Custem_Level_Item> skillItems);
        void RefreshShowAvatarTexture(ICharacterInfo avatar, int totalScoreUp);
        void SetMiniLevelsProgress(List<int> states);
        void SetAvatatBtn(bool visible);
        void SetDifficultyLabelActive(bool active);
    }
}
