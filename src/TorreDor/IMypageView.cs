/*
 * Contract for the personal page screen: the background and items chosen, the avatars shown and
 * their animations, the tantou avatars and talk, with its buttons as events.
 */
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    /// <summary>
    /// Contract for the personal page screen: a mediator sets the background, the items placed on
    /// it and the avatar and tantou animations, and hears about saving, sharing, recipes,
    /// background changes, animation and reward clicks through its events.
    /// </summary>
    public interface IMypageView : IWireableView, IMediatableView
    {
        event Action onBack;
        event Action onSave;
        event Action<Pitaya.Services.SocialType> onShare;
        event Action onRecipe;
        event Action onTantou;
        event Action<int> onChangeBg;
        event Action<int> onClickRecipeAnimation;
        event Action<int> onClickAvatarReward;
        event Action onResetData;
        event Action onGacha;
        event Action onTestAnimation;

        /// <summary>
        /// These four can be both read and written, so the view and its mediator share this item
        /// and background state through them.
        /// </summary>
        int item_upper_limit { get; set; }
        List<int> selectItems { get; set; }
        List<IAvatarItem> allItemsOfBg { get; set; }
        List<KeyValuePair<int, string>> bgThums { get; set; }
        /// <summary>
        /// The map and the talk list are get-only, so callers cannot replace them through this
        /// contract.
        /// </summary>
        Dictionary<int, string> last_avatar_pos_map { get; }
        List<string> tantouTalk { get; }
        int currentBgID { get; set; }
        int newBg { get; set; }
        int newItem { get; set; }
        bool isShowAvatar { get; set; }

        void SetBg(string bg_name);
        void SetSpecialAnimation(IAvatarAnimation animation, List<int> forbiddenPos);
        void SetAvatarAnimation(int avatar_id, List<int> items, IAvatarAnimation animation, List<int> forbiddenPos, int recipeID, int reward);
        /// <summary>
        /// Takes the same arguments as SetAvatarAnimation.
        /// </summary>
        void SetAvatarAnimationTest(int avatar_id, List<int> items, IAvatarAnimation animation, List<int> forbiddenPos, int recipeID, int reward);
        void ArrangeItems(List<int> items);
        void ResumeDrag();
        void SetTantou(List<int> avatar_ids);
        void GiveUpAward();
        void ClearItems();
        void ClearTantouAvatar();
    }
}
