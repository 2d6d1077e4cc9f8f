/*
 * Runs the boost bar. It shows the bar only when the current level defines stage items, and turns
 * a tapped slot into a skill and one of three outcomes: show the boost bubble, open the purchase
 * screen, or do nothing. The slot index and tap position come from the view's activateBoost event;
 * the boost type comes from the stage item's skill. OnRegister hooks the selection, tap, bar and
 * init events and refreshes visibility; OnRemove unhooks them.
 */
using System.Collections.Generic;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
	public class BoostsMediator : Mediator<IBoostsView>
    {
        [Inject]
        public IGamePhases phases { get; set; }

        [Inject]
        public IBoost boost { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public ShowBoostBubbleSignal showBoostBubble { set; get; }

        [Inject]
        public ManagedViewEventSignal managedViewEvent { get; set; }

		[Inject]
		public IBoostPurchase boostPurchase { get; set; }

        [Inject]
        public PauseGameSignal pauseGame { get; set; }

		[Inject]
		public AdvanceTutorialSignal advanceTutorial { get; set; }

		[Inject]
		public ILevelList levelList { get; set; }

		[Inject]
		public ITutorial tutorial { get; set; }

		[Inject]
        public ShowBoostsBarSignal showBoostsBar { get; set; }
        [Inject]
        public ISkillDic skillDic { get; set; }

        [Inject]
        public ICustomLevelDic customLevelList { get; set; }
        [Inject]
        public InitGameViews initGameViews { get; set; }

        [Inject]
        public HideHitMessageSignal hideHitMessageSignal { get; set; }

		public override void OnRegister()
        {
            boost.onSelectionChange += OnSelectionChange;
            view.activateBoost += OnActivate;
			showBoostsBar.AddListener(OnShowBoostsBar);
			initGameViews.AddListener(OnFrefreshGameViews);
            OnFrefreshGameViews();
            base.OnRegister();
        }

        private void OnFrefreshGameViews()
        {
            bool visible = false;

            int index = levelList.currentLevelIndex;
            ICustomLevel _customLevel = customLevelList.GetItemByLevel(index);
            // A level with no custom entry or an empty stage item list hides the bar.
            if (_customLevel != null && _customLevel.stageItem.Count > 0)
            {
                visible = true;
            }

            view.visible = visible;
        }

		private void OnShowBoostsBar(bool visible)
		{
			// The show-bar signal sets visibility directly, overriding the stage item check until
			// the next refresh.
			view.visible = visible;
        }

        public override void OnRemove()
        {
            boost.onSelectionChange -= OnSelectionChange;
            view.activateBoost -= OnActivate;
			showBoostsBar.RemoveListener(OnShowBoostsBar);
			initGameViews.RemoveListener(OnFrefreshGameViews);
            base.OnRemove();
        }

        private void OnSelectionChange()
        {
            // The accept button is enabled only while the boost has complete input.
            view.ActivateAcceptButton(boost.isInputComplete);
        }

        private void OnActivate(int x , int y, int type_index)
        {
            BoostType type = BoostType.None;
            List<Custem_Level_Item> stageItems = customLevelList.GetItemByLevel(levelList.currentLevelIndex).stageItem;
            // type_index is 1-based; a slot past the list returns without hiding the hit message.
            if (type_index > stageItems.Count) return;

            Custem_Level_Item _item = stageItems[type_index-1];
            ISkill skill = skillDic.getSkillByID(_item.item_id);
            type = (BoostType)skill.skill_type;

            // Taps outside the input phase change nothing but the hit message.
            if (phases.currentType == PhaseType.ReceivingInput)
            {
                List<long> limitedBoost = user.timeLimitedBoosts[type];
                BoostData _boostData = user.boosts[type];

                // In a tutorial, the bubble shows whatever the stock or use limit.
                if (tutorial.isActive)
                {
                    showBoostBubble.Dispatch(true, type, skill);
					advanceTutorial.Dispatch();
                }
                else
                {
                    if (!_boostData.IsExceedUseLimit())
                    {
                        // Under the use limit, the bubble shows if there are time-limited entries
                        // or owned stock; with neither, the game pauses and the purchase screen
                        // opens with the type, tap position and skill.
                        if (limitedBoost.Count > 0)
                        {
                            showBoostBubble.Dispatch(true, type, skill);
							advanceTutorial.Dispatch();
						}
                        else if (_boostData.HasAmount())
                        {
                            showBoostBubble.Dispatch(true, type, skill);
							advanceTutorial.Dispatch();
						}
                        else
						{
							pauseGame.Dispatch();
							boostPurchase.type = type;
							boostPurchase.x = x;
							boostPurchase.y = y;
                            boostPurchase.skill = skill;
							managedViewEvent.Dispatch("!ShowBoostPurchase");
                        }
                    }
                    else if (!_boostData.HasAmount())
					{
						pauseGame.Dispatch();
						boostPurchase.type = type;
						boostPurchase.x = x;
						boostPurchase.y = y;
                        boostPurchase.skill = skill;
						managedViewEvent.Dispatch("!ShowBoostPurchase");
					}
                }
            }
            hideHitMessageSignal.Dispatch();
        }

        private bool IsDisabled(BoostType type)
        {
            bool result = false;
            if (tutorial.isActive && tutorial.GetCurrentStep() != null)
            {
                // Tutorial steps name disabled items as the enum name plus "Boost"; without an
                // active tutorial that has a current step, the result is false.
                string disableStr = type + "Boost";
                result = tutorial.GetCurrentStep().disabledItems.Contains(disableStr);
            }
            return result;
        }
    }
}
