/*
 * Mediates the reward and pre-round animation overlay. It listens for play-animation, delayed
 * screen flow, objective-init and companion-head signals and turns each into a view call, and
 * after any animation it resets the view three seconds later. Objective progress arrives first
 * through OnInitScoreAndObjectives and is held until a fly-item animation needs it. For fly-item
 * animations it gathers buff ids and icons from the round's passive skill data, broadcasts them on
 * initBoardFlyItemsSignal and asks the view to fly them. When the view reports a flown item done,
 * OnFlyItemDone applies that buff to the round as extra moves, companion charge or free boosts.
 */
using System.Collections.Generic;
using Entitas;
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class UIAnimationMediator : Mediator<IUIAnimation>
    {
        [Inject] public ManagedViewEventSignal managedViewEvent { get; set; }
        [Inject] public PlayUIAnimationSignal playUIAnimationSignal { get; set; }
        [Inject] public DelayScreenFlow delayScreenFlow { get; set; }
        [Inject] public InitUIAniScoreAndObjectivesSignal initUIAniScoreAndObjectives { get; set; }
        [Inject] public IPassiveSkillDataPerRound passiveSkillData { get; set; }
        [Inject] public IBuffDic buffDic { get; set; }
        [Inject] public InitBoardFlyItemsSignal initBoardFlyItemsSignal { get; set; }
        [Inject] public InitCompanionFlyHead initCompanionFlyHead { get; set; }
        [Inject] public ILevelList levelList { get; set; }
        [Inject] public ICustomLevelDic customLevelDic { get; set; }
        [Inject] public IUser user { get; set; }
        [Inject] public ISkillDic skillDic { get; set; }
        [Inject] public IGameConfig gameConfig { get; set; }
        [Inject] public UpdateBoostsUISignal updateBoostUI { get; set; }
        [Inject] public ICommandQueue commandQueue { get; set; }
        [Inject] public IAudioService audioService { get; set; }

        /// <summary>
        /// Objective progress kept from the last init signal; it stays null until
        /// OnInitScoreAndObjectives runs and is read only when the round-start fly animation plays.
        /// </summary>
        private IList<ObjectiveProgress> levelObjective;

        public override void OnRegister()
        {
            base.OnRegister();
            // Every subscription here has a matching removal in OnRemove; keep the two lists in
            // step when adding a signal or view event.
            view.OnClose += OnClose;
            view.onFlyItemDone += OnFlyItemDone;
            playUIAnimationSignal.AddListener(OnPlayUIAnimation);
            delayScreenFlow.AddListener(OnDelayScreenFlow);
            initUIAniScoreAndObjectives.AddListener(OnInitScoreAndObjectives);
            initCompanionFlyHead.AddListener(OnInitCompanionFlyHead);
        }

        public override void OnRemove()
        {
            base.OnRemove();
            view.OnClose -= OnClose;
            view.onFlyItemDone -= OnFlyItemDone;
            playUIAnimationSignal.RemoveListener(OnPlayUIAnimation);
            delayScreenFlow.RemoveListener(OnDelayScreenFlow);
            initUIAniScoreAndObjectives.RemoveListener(OnInitScoreAndObjectives);
            initCompanionFlyHead.RemoveListener(OnInitCompanionFlyHead);
        }

        protected void OnClose()
        {
            view.Reset();
        }

        private void OnInitCompanionFlyHead(int avatarID)
        {
            // Passes the type name of the user's current fight avatar to the view as a string.
            view.SetAvatarHead(user.avatarData.GetAvatarType(user.avatarData.currentFightAvatarID).ToString());
        }

        private void OnPlayCompanionFlyHead()
        {
            view.PlayCompanionSkillHead();
        }

        private void OnInitScoreAndObjectives(IList<ObjectiveProgress> progress, float completionPercentage, IScore score)
        {
            // Only the objective list is kept; the completion percentage and score are not used
            // here.
            levelObjective = null;
            levelObjective = progress;
        }

        private void OnFlyItemsAndObjectives(bool isOnStart = true)
        {
            List<string> flyItemIcons = new List<string>();
            List<int> flyItemIds = new List<int>();
            List<int> flySerialItemIds = new List<int>();
            List<string> flySerialItemIcons = new List<string>();
            // At round start the flown items are the passive skill buffs plus, in separate lists,
            // the serial victory buffs; otherwise only the super revive buffs fly and the serial
            // lists stay empty.
            if (isOnStart)
            {
                for (int i = 0; i < passiveSkillData.passiveSkillID.Count; i++)
                {
                    int _bufID = passiveSkillData.passiveSkillID[i];
                    var buff = buffDic.getBuffById(_bufID);

                    flyItemIcons.Add(buff.icon);
                    flyItemIds.Add(_bufID);
                }

                for (int i = 0; i < passiveSkillData.serialVictorySkillID.Count; i++)
                {
                    int _bufID = passiveSkillData.serialVictorySkillID[i];
                    var buff = buffDic.getBuffById(_bufID);
                    flySerialItemIcons.Add(buff.icon);
                    flySerialItemIds.Add(_bufID);
                }
            }
            else
            {
                for (int i = 0; i < passiveSkillData.superReviveSkillID.Count; i++)
                {
                    int _bufID = passiveSkillData.superReviveSkillID[i];
                    var buff = buffDic.getBuffById(_bufID);

                    flyItemIcons.Add(buff.icon);
                    flyItemIds.Add(_bufID);
                }
            }


            // The same ids and icons go out on initBoardFlyItemsSignal, which
            // UIAnimationMediator_UGUI handles by handing them to its own view with the board,
            // before this view starts flying them.
            initBoardFlyItemsSignal.Dispatch(flyItemIds, flyItemIcons, flySerialItemIds, flySerialItemIcons);

            var currentLevel = levelList.level;

            if (isOnStart)
                view.PlayRoundObjectiveAndItems(levelObjective, flyItemIcons, flyItemIds, currentLevel, buffDic,
                    flySerialItemIds, flySerialItemIcons);
            else
            {
                // Outside the round start an empty objective list is passed, so only the buff
                // items are animated.
                IList<ObjectiveProgress> newList = new List<ObjectiveProgress>();
                view.PlayRoundObjectiveAndItems(newList, flyItemIcons, flyItemIds, currentLevel, buffDic, flySerialItemIds,
                    flySerialItemIcons);
            }
        }

        private void OnDelayScreenFlow(string screenFlow)
        {
            // Raises the requested screen flow on the main thread after a 4 second delay.
            Loom.QueueOnMainThread(() => { managedViewEvent.Dispatch(screenFlow); }, 4f);
        }

        private void OnPlayUIAnimation(UIAnimationID animationID)
        {
            switch (animationID)
            {
                case UIAnimationID.STAGE_FLY_STAR_1:
                    // Each star animation is added to the command queue rather than played at
                    // once; when the queue runs it, the sound and the fly with the matching star
                    // count start 0.2 s later on the main thread.
                    this.commandQueue.AddTE(() =>
                    {
                        Loom.QueueOnMainThread(() =>
                        {
                            audioService.Play(AudioId.MapStarGet, true);
                            view.PlayStageStarFlyAni(1);
                        }, 0.2f);
                    });
                    break;

                case UIAnimationID.STAGE_FLY_STAR_2:
                    this.commandQueue.AddTE(() =>
                    {
                        Loom.QueueOnMainThread(() =>
                        {
                            audioService.Play(AudioId.MapStarGet, true);
                            view.PlayStageStarFlyAni(2);
                        }, 0.2f);
                    });
                    break;

                case UIAnimationID.STAGE_FLY_STAR_3:
                    this.commandQueue.AddTE(() =>
                    {
                        Loom.QueueOnMainThread(() =>
                        {
                            audioService.Play(AudioId.MapStarGet, true);
                            view.PlayStageStarFlyAni(3);
                        }, 0.2f);
                    });
                    break;

                case UIAnimationID.APP_FLY_HEART:
                    view.PlayAppHeartFlyAni();
                    break;
                case UIAnimationID.STAGE_FLY_BANNER:
                    view.FlyBarnner();
                    break;
                case UIAnimationID.STAGE_FLY_ITEM:
                    OnFlyItemsAndObjectives(true);
                    break;
                case UIAnimationID.STAGE_CHANGE_ALL_COLOR:
                    OnGameColorChanger("change_all_color");
                    break;

                case UIAnimationID.STAGE_COMPANION_FLY_HEAD:
                    OnPlayCompanionFlyHead();
                    break;
                case UIAnimationID.STAGE_FLY_ITEM_EXCEPT_OBJECTIVE:
                    OnFlyItemsAndObjectives(false);
                    break;
            }

            // Whatever the id, including ids with no case above, the view is reset three seconds
            // after this call.
            Loom.QueueOnMainThread(OnClose, 3f);
        }

        private void OnGameColorChanger(string animationName)
        {
            view.PlaySkillAnimation(animationName);
        }

        private void OnFlyItemDone(int buffID)
        {
            var buff = buffDic.getBuffById(buffID);
            // The buff's type decides how it changes the round; types with no case here, such as
            // INIT_BOMB, are ignored by this method.
            BuffTypeID buffTypeId = (BuffTypeID) buff.buff_type;


            switch (buffTypeId)
            {
                case BuffTypeID.ADD_MOVE:
                    // param_1 is the number of moves to add, e.g. 20 max moves with param_1 5
                    // becomes 25; zero or negative values change nothing and no UI update is sent.
                    if (buff.param_1 > 0)
                    {
                        passiveSkillData._round.maxMoves = passiveSkillData._round.maxMoves + buff.param_1;
                        passiveSkillData._updateGameUi.Dispatch();
                    }

                    break;

                case BuffTypeID.INIT_SKILL_CHARGE:
                    var chargePercent = 0;
                    chargePercent = buff.param_1;
                    if (chargePercent > 0)
                    {
                        // param_1 is a percentage of the required charge: required 40 with param_1
                        // 25 gives 40 * 25 / 100 = 10 charge. A companion already Ready is left
                        // untouched; otherwise it is set to Charging before the charge is added.
                        var charge_value = passiveSkillData._companion.requiredCharge * chargePercent / 100f;
                        if (passiveSkillData._companion.state != CompanionState.Ready)
                        {
                            passiveSkillData._companion.state = CompanionState.Charging;
                            passiveSkillData._companion.Charge(charge_value);
                            passiveSkillData._updateGameUi.Dispatch();
                        }
                    }

                    break;

                case BuffTypeID.INIT_SKILL_CHARGE_AND_SPEED_UP:
                    // chargePercent is the variable declared in the case above; switch sections share one
                    // scope, so it is reused here and reassigned before use. The charge follows
                    // the same percentage rule.
                    chargePercent = buff.param_1;
                    if (chargePercent > 0)
                    {
                        var charge_value = passiveSkillData._companion.requiredCharge * chargePercent / 100f;
                        if (passiveSkillData._companion.state != CompanionState.Ready)
                        {
                            passiveSkillData._companion.state = CompanionState.Charging;
                            passiveSkillData._companion.Charge(charge_value);
                            passiveSkillData._updateGameUi.Dispatch();
                        }
                    }

                    break;

                case BuffTypeID.FREE_BOOST:
                    FreeBoost(user, buff);
                    break;
            }
        }

        private void FreeBoost(IUser user, IBuff buff)
        {
            // param_3 lists 1-based positions in the current level's stage items, separated by
            // '|'; an empty value grants nothing.
            if (!string.IsNullOrEmpty(buff.param_3))
            {
                ISkill skill = null;
                var currentLevelIndex = levelList.currentLevelIndex;
                var stageItems = customLevelDic.GetItemByLevel(currentLevelIndex).stageItem;
                Custem_Level_Item stageItem = null;
                var buff_param_3 = buff.param_3.Trim().Split('|');
                // Example: param_3 "1|3" uses stageItems[0] and stageItems[2]. The loop stops at whichever
                // runs out first, the tokens or the stage items, and each token must parse as an
                // integer from 1 to the list length, or int.Parse or the indexer throws.
                for (int j = 0; j < buff_param_3.Length && j < stageItems.Count; j++)
                {
                    int index = int.Parse(buff_param_3[j]);
                    stageItem = stageItems[index - 1];
                    skill = skillDic.getSkillByID(stageItem.item_id);
                    // The boost type comes from the item's skill, and its free amount is set to 1,
                    // not added to.
                    user.boosts[(BoostType) skill.skill_type].freeAmount = 1;
                    updateBoostUI.Dispatch((BoostType) skill.skill_type);
                }
            }
        }
    }
}
