/*
 * Keeps one boost button in line with the user's boost data. It maps the button's slot to a skill
 * from the current level's stage items, then sets the label, refill overlay, time-limited badge
 * and discount tag. OnRegister hooks four signals and refreshes at once, and OnRemove unhooks
 * them. Every handler waits until OnEnableRefresh has set boostType for a valid slot.
 */
using System.Collections.Generic;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
	public class BoostButtonMediator : Mediator<IBoostButtonView>
    {
        [Inject]
        public IUser user { set; get; }

        [Inject]
        public UpdateBoostsUISignal update { get; set; }

        [Inject]
        public ITickService tickService { get; set; }

        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public ISkillDic skillDic { get; set; }
        [Inject]
        public ICustomLevelDic customLevelList { get; set; }

        [Inject]
        public ShowBoostButtonDiscountSignal showBoostDiscount { get; set; }

        [Inject]
        public InitGameViews initGameViews { get; set; }

        private bool IsShowDiscount = false;
        private int skillId;

        public override void OnRegister()
        {
            update.AddListener(OnUpdateBoost);
            tickService.onFrameUpdate += OnFrameUpdate;
			showBoostDiscount.AddListener(ShowBoostDiscount);
			initGameViews.AddListener(OnEnableRefresh);
            // Refreshes now as well as on the init signal, so the button has its slot data right
            // away.
            OnEnableRefresh();
			base.OnRegister();
		}

        public void OnEnableRefresh()
        {
            // view.index is 1-based: slot 1 reads stageItems[0], and a slot past the list count
            // locks the button instead.
            int index = view.index;
            ICustomLevel _clevel = customLevelList.GetItemByLevel(levelList.currentLevelIndex);
            // With no custom level, the view and boostType are left unchanged.
            if (_clevel == null)
                return;
            var stageItems = _clevel.stageItem;
            if (index > stageItems.Count)
            {
                view.unlocked = false;
                return;
            }

            Custem_Level_Item _item = stageItems[index - 1];
            ISkill skill = skillDic.getSkillByID(_item.item_id);
            BoostType type = (BoostType)skill.skill_type;

            // Each refresh resets the use counter for this boost type.
            user.boosts[type].useAmount = 0;

            view.unlocked = true;
            boostType = type;
            UpdateLabel();

            view.SetIcon(skill.icon);

            view.SetTimeLimited(user.timeLimitedBoosts[type] != null && user.timeLimitedBoosts[type].Count > 0);

            // The tag needs both the discount flag and a positive rate; discountRate is built
            // either way, e.g. rate 20 gives "20%OFF".
            IsShowDiscount = skill.IsDiscount && skill.discount_rate > 0;
            skillId = skill.id;
            view.showDiscount = IsShowDiscount;
            view.discountRate = "" + skill.discount_rate + "%OFF";

        }

        public override void OnRemove()
        {
            update.RemoveListener(OnUpdateBoost);
            tickService.onFrameUpdate -= OnFrameUpdate;
			showBoostDiscount.RemoveListener(ShowBoostDiscount);
			initGameViews.RemoveListener(OnEnableRefresh);

			base.OnRemove();
        }

		private void ShowBoostDiscount(bool visible, int id)
		{
            // Only the button bound to the signalled skill reacts; the signal can hide the tag,
            // but it can show it only if OnEnableRefresh allowed it.
            if (id != skillId)
                return;
            view.showDiscount = visible && IsShowDiscount;
        }

        private BoostType boostType = BoostType.None;
        private int checkFrq = 1;
        private void OnFrameUpdate(float delta)
        {
            if (boostType == BoostType.None)
            {
                return;
            }

            // checkFrq starts at 1, so the second frame runs the first check; after a reset to 20,
            // the post-decrement skips 20 frames and runs on the 21st.
            if (checkFrq-- > 0)
            {
                return;
            }

            checkFrq = 20;

            BoostData data = user.boosts[boostType];

            // Ratio 1 (overlay hidden) with a free use, or with stock under the use limit;
            // otherwise 0, a full overlay.
            if (data.freeAmount > 0)
            {
                view.refillRatio = 1;
            }
            else if (!data.IsExceedUseLimit() && data.HasAmount())
            {
                view.refillRatio = 1;
            }
            else if (data.IsExceedUseLimit())
            {
                view.refillRatio = 0;
            }
            else
            {
                view.refillRatio = 0;
            }
            UpdateLabel();
        }

        private void OnUpdateBoost(BoostType type)
        {
            if(boostType == BoostType.None)
            {
                return;
            }

            if(boostType == type)
            {
                UpdateLabel();
            }
        }

        private void UpdateLabel()
        {
            if (boostType == BoostType.None)
            {
                return;
            }

            BoostData data = null;
            // "+" stays, with the add background, when there are no owned or time-limited boosts.
            string label = "+";

            bool showAmount = false;
            user.boosts.TryGetValue(boostType, out data);

            List<long> limitedBoosts;
            user.timeLimitedBoosts.TryGetValue(boostType, out limitedBoosts);

            if (data != null && data.amount > 0)
            {
                if (limitedBoosts != null && limitedBoosts.Count > 0)
                {
                    // Owned and time-limited boosts are summed: amount 2 with 3 time-limited
                    // entries shows "5".
                    label = (data.amount + limitedBoosts.Count).ToString();
                }
                else
                {
                    label = data.amount.ToString();
                }

                showAmount = true;
            }
            else if (limitedBoosts != null && limitedBoosts.Count > 0)
            {
                showAmount = true;
                label = limitedBoosts.Count.ToString();
            }

            // A free use overrides any count with "Free" and hides the time-limited badge.
            if (data != null && data.freeAmount > 0)
            {
                label = "Free";
                showAmount = true;
                view.SetTimeLimited(false);
            }
            else
            {
                view.SetTimeLimited((user.timeLimitedBoosts[boostType].Count > 0));
            }

            view.showAmount = showAmount;
            view.label = label;
        }
    }
}
