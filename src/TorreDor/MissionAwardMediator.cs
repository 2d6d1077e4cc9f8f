/*
 * Runs the popup that collects finished mission rewards in bulk. OnRegister subscribes to the view
 * and calls Show, which hands the view the mission configs, the user's mission data, the reward
 * dictionary and localization. Show then reads the "AllAwardType" argument that
 * MissionMediator.OnGetAllAward pushed, to pick the daily or the regular list. The view raises
 * onGetAward once per claimed mission, and OnGetAward credits the user according to the reward
 * type and saves. Cancel saves once more if any award was credited, then dispatches "!Cancel".
 */
namespace TorreDor
{
using Alsanor.Strange.Mediators;
using UnityEngine;

public class MissionAwardMediator : Mediator<IMissionAwardView>
    {
        /// <summary>
        /// Set by every OnGetAward call; Cancel checks it to dispatch one further save before
        /// closing, then clears it.
        /// </summary>
        private bool needSave = false;

        [Inject]
        public ICommonArgs commonArgs { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public Pitaya.Services.IPitayaService pitaya { get; set; }

        [Inject]
        public ICommonConfirm commonConfirmContext { get; set; }

        [Inject]
        public IMissionConfigList missionConfigs { get; set; }

        [Inject]
        public IRewardDic rewardDic { get; set; }

        [Inject]
        public SaveUserSignal saveUser{ get; set; }

        [Inject]
        public RefreshMissionSignal refreshMissionSignal { get; set; }

        [Inject]
        public ForceWorldMapDragSignal forceWorldMapDragSignal { get; set; }

        [Inject]
        public IBoostPurchase boostPurchase { get; set; }

        [Inject]
        public ManagedViewEventSignal managedViewEvent { get; set; }        

        [Inject]
        public IAudioService audioService { get; set; }

        [Inject]
        public ILocalizationService localizationService { get; set; }

        [Inject]
        public UpdateEventShopCurrency updateEventCurrency { get; set; }

        public override void OnRegister()
        {
            view.onCancel += Cancel;
            view.onGetAward += OnGetAward;
            view.onRefreshMissionNum += OnRefreshMissionNum;
            view.onEnableMap += OnEnableMap;

            base.OnRegister();
            Show();
        }

        public override void OnRemove()
        {
            view.onCancel -= Cancel;
            view.onGetAward -= OnGetAward;
            view.onRefreshMissionNum -= OnRefreshMissionNum;
            view.onEnableMap -= OnEnableMap;

            base.OnRemove();
        }
        protected void Show()
        {
            OnMission();

            // A value of 1 selects the daily list and any other int the regular list; when the
            // argument is absent, isDailyMission is not assigned here.
            object allType = commonArgs.PopArg("AllAwardType");
            if (allType != null)
            {
                view.isDailyMission = 1 == (int)allType;
            }
        }

        private void OnEnableMap(bool value)
        {
            forceWorldMapDragSignal.Dispatch(value, "MissionAward");
        }

        public void OnMission()
        {
            view.SetMissionList(missionConfigs, user.missionData, rewardDic, localizationService);
        }

        private void OnRefreshMissionNum()
        {
            refreshMissionSignal.Dispatch();
        }

        private void OnGetAward(IReward reward, bool showConfirm, IMissionConfig mission)
        {
            needSave = true;
            // A negative configured amount is credited by its magnitude, e.g. -50 becomes 50.
            int rewardAmount = reward.GetMissionRewardNum(mission);
            if (rewardAmount < 0)
            {
                rewardAmount = -rewardAmount;
            }

            // Each branch credits a different store on the user; any type without a branch credits
            // nothing but still goes on to the confirm and save steps.
            if (reward.type == 0)
            {
                if (rewardAmount > 999)
                {
                    // Type 0 is capped per award, e.g. a configured 1500 is credited as 999.
                    rewardAmount = 999;
                }

                // HandleCurrency's result goes to pitaya.syncEcnomicLaw together with a source key
                // built from the reward id, e.g. id 12 gives "MissionR12".
                pitaya.syncEcnomicLaw(user.HandleCurrency(rewardAmount, false, "MissionR" + reward.id, 1L), "MissionR" + reward.id, null);
            }
            else if (reward.type == 1)
            {
                user.energy += rewardAmount;
            }
            else if (reward.type == 2)
            {
                pitaya.syncEcnomicLaw(user.HandleCoin(0, 0, rewardAmount), "MissionR" + reward.id, null);
            }
            else if (reward.type == 3)
            {
                user.gachaData.gachaTicket += rewardAmount;
            }
            else if (reward.type == 9)
            {
                user.avatarHeart += rewardAmount;
            }
            else if (reward.type == 10)
            {
                user.reviveTicket += rewardAmount;
            }
            else if (reward.type == 21 || reward.type == 81 || reward.type == 78)
            {
                user.eventShopData.AddEventCurrency(reward.type, rewardAmount);
                updateEventCurrency.Dispatch();
            }
                
            if(showConfirm)
            {
                // The bulk path in MissionAwardView passes showConfirm false, so no dialog opens
                // per mission there.
                ShowAwardConfirm(reward, mission);
            }

            // Saves after each award, separately from the needSave save done in Cancel.
            saveUser.Dispatch(false);
        }

        private void ShowAwardConfirm(IReward reward, IMissionConfig mission)
        {
            commonConfirmContext.Reset();

            // The amount is derived again rather than passed in. The absolute value and the 999
            // cap for type 0 in the num assignment below keep the dialog's number equal to what
            // OnGetAward credited.
            int rewardAmount = reward.GetMissionRewardNum(mission);
            int num2 = reward.GetMissionRewardNum(mission);
            commonConfirmContext.descLabel = mission.missionName;

            // Only types 0, 1, 2 and 9 get an icon here; other types set none after Reset.
            if (reward.type == 0)
            {
                commonConfirmContext.icon = "hud_d_icon";
            }
            else if (reward.type == 1)
            {
                commonConfirmContext.icon = "hud_h_icon";
            }
            else if (reward.type == 2)
            {
                commonConfirmContext.icon = "hud_c_icon";
            }
            else if (reward.type == 9)
            {
                commonConfirmContext.icon = "avatar_heart_icon";
            }
            commonConfirmContext.num = reward.type == 0 ? Mathf.Min(Mathf.Abs(rewardAmount), 999) : Mathf.Abs(rewardAmount);
            commonConfirmContext.btnLabel =localizationService.GetText("code_ok");
            commonConfirmContext.state = 4;
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        private void Cancel()
        {
            if (needSave)
            {
                saveUser.Dispatch(false);
                needSave = false;
            }
            managedViewEvent.Dispatch("!Cancel");
        }
    }
}
