/*
 * Runs the main mission screen: regular and daily missions plus the paycheck and total-collect
 * tabs. OnMission is raised by the view and first calls CheckMissionState, so goals the user
 * already meets are reported through MissionDoneSignal; it then fills the view and hides the
 * world-map avatars until OnEsc or Cancel shows them again. Claimed mission rewards are credited
 * by type in OnGetAward, tracked and saved. Paycheck and collect rewards are delivered as local
 * mails, and OnAddDiamondCollect spends currency only inside the confirm dialog's callback.
 */
namespace TorreDor
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Alsanor.Strange.Mediators;
	using UnityEngine;

	public class MissionMediator : Mediator<IMissionView>
	{
		/// <summary>
		/// True after OnGetAward, or when CheckIsNewDay reports a new day in OnMission; Cancel
		/// dispatches one save and clears it.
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
		public SaveUserSignal saveUser { get; set; }

        [Inject]
        public RefreshMissionSignal refreshMissionSignal { get; set; }

		[Inject]
		public ForceWorldMapDragSignal forceWorldMapDragSignal { get; set; }

        [Inject]
        public TrackMissionSignal trackMissionSignal { get; set; }

        [Inject]
        public TrackFunnelSignal trackFunnel { get; set; }

        [Inject]
        public IAudioService audioService { get; set; }

        [Inject]
        public ILocalizationService localizationService { get; set; }

        [Inject]
        public ManagedViewEventSignal managedViewEvent { get; set; }        

        [Inject]
        public UpdateEventShopCurrency updateEventCurrency { get; set; }

        [Inject]
        public EscSignal escSignal { get; set; }

        [Inject]
        public MissionDoneSignal missionDownSignal { get; set; }

        [Inject]
        public IGachaItemDic gachaItemDic { get; set; }

        [Inject]
        public IUIState UIState { get; set; }

        [Inject]
        public IPayCheckActivityConfigList payCheckActivityConfigList { get; set; }

        [Inject]
        public ITotalCollectActivityConfigList totalCollectActivityConfigList { get; set; }

        [Inject]
        public IActivityConfig activityConfig { get; set; }

        [Inject]
        public WorldMapHideAvatarSignal worldMapHideAvatarSignal { get; set; }

        [Inject]
        public WorldMapHideFriendAvatarSignal worldMapHideFriendAvatarSignal { get; set; }

        [Inject]
        public PayCheckMissionDoneSignal payCheckMissionDone { get; set; }

        [Inject]
        public IBuyCurrencyEnvironment buyCurrencyEnvironment { get; set; }

        [Inject]
        public ILocalMailDic localMailDic { get; set; }

        public override void OnRegister()
        {
            view.onCancel += Cancel;
            view.onGetAward += OnGetAward;
            view.onGetPaycheckAward += OnGetPayCheckAward;
            view.onGetCollectAward += OnGetCollectAward;
            view.onAddDiamondCollect += OnAddDiamondCollect;
            view.onRefreshMissionNum += OnRefreshMissionNum;
            view.onEnableMap += OnEnableMap;
            view.onMission += OnMission;
            view.onGetAllAward += OnGetAllAward;
            view.onLinkClick += OnLinkClick;
            // This mediator listens to the same signal it dispatches in OnRefreshMissionNum and in
            // the collect purchase callback. Those dispatches, and the one from
            // MissionAwardMediator, therefore also refresh the daily count shown here.
            refreshMissionSignal.AddListener(RefreshViewMissionNum);
            escSignal.AddListener(OnEsc);
            
            base.OnRegister();
        }
        public override void OnRemove()
        {
            view.onCancel -= Cancel;
            view.onGetAward -= OnGetAward;
            view.onGetPaycheckAward -= OnGetPayCheckAward;
            view.onGetCollectAward -= OnGetCollectAward;
            view.onAddDiamondCollect -= OnAddDiamondCollect;
            view.onRefreshMissionNum -= OnRefreshMissionNum;
            view.onEnableMap -= OnEnableMap;
            view.onMission -= OnMission;
            view.onLinkClick -= OnLinkClick;
            view.onGetAllAward -= OnGetAllAward;
            refreshMissionSignal.RemoveListener(RefreshViewMissionNum);    
            base.OnRemove();
            escSignal.RemoveListener(OnEsc);
        }
        /// <summary>
        /// Restores the world-map avatars hidden by OnMission before the view handles the escape.
        /// </summary>
        private void OnEsc()
        {
            worldMapHideAvatarSignal.Dispatch(true);
            worldMapHideFriendAvatarSignal.Dispatch(true);
            view.OnEsc();
        }
		private void OnEnableMap(bool value)
		{
            audioService.Play(AudioId.MissionOpen);

			forceWorldMapDragSignal.Dispatch(value, "Mission");
		}
        private void OnLinkClick(IMissionConfig missionConfig)
        {            
            // The config and OnEsc are stored on the shared UI state before the unite screen is
            // opened, so that screen can read the mission and a close handler.
            UIState.uniteLinkMission.missionConfig = missionConfig;
            UIState.uniteLinkMission.onCloseMission =OnEsc;
            managedViewEvent.Dispatch("!ShowUniteScreen");
        }
		private void OnGetAllAward(int type)
		{
			// MissionAwardMediator.Show reads this argument; 1 selects the daily list there, and
			// any other value the regular one.
			commonArgs.AddArg("AllAwardType", type);
			managedViewEvent.Dispatch("!MissionAwards");
            audioService.Play(AudioId.MissionAwardGet);
		}

        private void CheckMissionState()
        {
            // Only the regular list is scanned in this loop; the daily list is handled by
            // CheckAllDailyMission afterwards.
            IList<IMissionConfig> missionConfigList = missionConfigs.MissionConfigs;
            IMissionConfig missionConfig;
            // The star total is summed once before the loop and shared by every goal type 2
            // mission.
            int starsNum = GetStarNum();
            for (int i = 0; i < missionConfigList.Count; i++)
            {
                missionConfig = missionConfigList[i];
                if (missionConfig.goalType == 1)
                {
                    // A stored value below 1000 is state 0. The level goal is then reported when
                    // the user has the mini level goalPara2 or has reached that level index, e.g.
                    // goalPara2 20 with maxLevelIndex 25.
                    if (user.missionData.GetMissionData(missionConfig.id) < 1000)
                    {
                        if (user.miniLevelData.HasMiniLevel(missionConfig.goalPara2))
                        {
                            missionDownSignal.Dispatch(new MissionVO(1, missionConfig.goalPara2, 1));
                        }
                        else if (user.maxLevelIndex >= missionConfig.goalPara2)
                        {
                            missionDownSignal.Dispatch(new MissionVO(1, missionConfig.goalPara2, 1));
                        }
                    }
                }
                else if (missionConfig.goalType == 2)
                { 
                    if (user.missionData.GetMissionData(missionConfig.id) < 1000)
                    {
                        // For example, goalPara1 30 with 34 stars dispatches MissionVO(2, 0, 34,
                        // true), which passes the whole total rather than the goal.
                        if (starsNum >= missionConfig.goalPara1)
                        {
                            missionDownSignal.Dispatch(new MissionVO(2, 0, starsNum, true));
                        }
                    }
                }
                else if (missionConfig.goalType == 9)
                {
                    int gachaPoolId = user.gachaData.currentGachaPoolID;
                    List<IGachaItem> gachaItems = gachaItemDic.GetGachaItemsByPoolID(gachaPoolId);
                    // Goal type 9 has no state check; it is reported on each pass while the
                    // current gacha pool has no new item for the user.
                    if (!user.gachaData.HasNewItemOfPool(gachaItems))
                    {
                        missionDownSignal.Dispatch(new MissionVO(9, 0, missionConfig.goalPara1));
                    }
                }
            }

            CheckAllDailyMission();
        }

        /// <summary>
        /// Marks the all-done daily mission with 1001 (state 1, progress 1) once every daily
        /// mission except those of missionType 2 stores 1000 or more. It stops early if the
        /// all-done mission already stores 1000 or more, or at the first daily mission still below
        /// 1000. An empty daily list marks it at once.
        /// </summary>
        private void CheckAllDailyMission()
        { 
            MissionData missionData = user.missionData;

            // Target mission is done
            if (missionData.GetMissionData(missionConfigs.missionAllDoneId) >= 1000)
            {
                return;
            }

            IList<IMissionConfig> missions = missionConfigs.DailyMissionConfigs;
            foreach (IMissionConfig mission in missions)
            {
                // Skip target mission
                if (2 == mission.missionType)
                {
                    continue;
                }
                // Found a mission is not done
                if (missionData.GetMissionData(mission.id) < 1000)
                {
                    return;
                }
            }

            // All is done
            missionData.SetMissionData(missionConfigs.missionAllDoneId, 1001);
        }

        private int GetStarNum()
        {
            int starsNum = 0;
            // Sums every entry of levelStars; an empty list gives 0.
            for (int i = 0; i < user.levelStars.Count; i++)
            {
                starsNum += user.levelStars[i];
            }
            return starsNum;
        }

		public void OnMission()
		{
            CheckMissionState();

			// CheckIsNewDay's result becomes needSave, so a new day triggers a save on Cancel even
			// if nothing is claimed.
			this.needSave = user.missionData.CheckIsNewDay(this.missionConfigs);
            view.progressStr = localizationService.GetText("mission_progress");
            view.timeTitleStr = localizationService.GetText("mission_time");
            view.SetMissionList(missionConfigs, this.user.missionData, this.user.payCheckMissionData, this.user.totalCollectMissionData, this.rewardDic, this.localizationService);
            view.InitTabs(this.payCheckActivityConfigList, this.totalCollectActivityConfigList, this.activityConfig, localizationService);
			// The badge count comes from GetRewardCount over the daily list only.
			view.RefreshDailyMissionNum(this.user.missionData.GetRewardCount(this.missionConfigs.DailyMissionConfigs));
            view.missionAwardStr = localizationService.GetText("mission_getreward");

            // Funnel tracking fires only while maxLevelIndex is 36 or lower.
            if (user.maxLevelIndex <= 36)
			{
                trackFunnel.Dispatch(1252, "mission button pushed");
			}
            // Passing false hides the user's and friends' avatars while the screen is open; OnEsc
            // and Cancel pass true.
            worldMapHideAvatarSignal.Dispatch(false);
            worldMapHideFriendAvatarSignal.Dispatch(false);
		}

        private void OnRefreshMissionNum()
        {            
            // The view is updated directly, and the signal then also reaches this mediator's own
            // RefreshViewMissionNum and any other listener, so the count is computed twice here.
            this.RefreshViewMissionNum();
            refreshMissionSignal.Dispatch();
		}

        private void RefreshViewMissionNum()
        {
            view.RefreshDailyMissionNum(this.user.missionData.GetRewardCount(this.missionConfigs.DailyMissionConfigs));
        }

		private void OnGetPayCheckAward(PayCheckItemConfig config)
		{
			// Every mail ID in the config is added, then a single save and a single confirm dialog
			// cover them all; the dialog's callback does nothing.
			for (int i = 0; i < config.mailIds.Count; ++i)
			{
				user.AddLocalMail(config.mailIds[i]);
			}
			saveUser.Dispatch(false);
            audioService.Play(AudioId.MissionAwardGet);
			commonConfirmContext.Reset();
			commonConfirmContext.descLabel = localizationService.GetText("paycheck_getreward_tips");
			commonConfirmContext.state = 8;
			commonConfirmContext.callback = delegate
			{
			};
			managedViewEvent.Dispatch("!ShowCommonView");
		}

		private void OnGetCollectAward(TotalCollectItemConfig config)
		{
			user.AddLocalMail(config.mailId);
			saveUser.Dispatch(false);
            audioService.Play(AudioId.MissionAwardGet);
			// The dialog shows the mail's reward: an icon chosen by its type and its plain num,
			// not a mission-scaled amount.
			LocalMailData mailByID = localMailDic.GetMailByID(config.mailId);
			IReward itemByID = rewardDic.GetItemByID(mailByID.reward_id);
			commonConfirmContext.Reset();
			commonConfirmContext.descLabel = localizationService.GetText("collect_getreward_tips");
            if (itemByID.type == 0)
            {
                commonConfirmContext.icon = "hud_d_icon";
            }
            else if (itemByID.type == 1)
            {
                commonConfirmContext.icon = "hud_h_icon";
            }
            else if (itemByID.type == 2)
            {
                commonConfirmContext.icon = "hud_c_icon";
            }
            else if (itemByID.type == 3)
            {
                commonConfirmContext.icon = "hud_ga_icon";
            }
            else if (itemByID.type == 9)
            {
                commonConfirmContext.icon = "avatar_heart_icon";
            }
            else if (itemByID.type == 21 || itemByID.type == 81 || itemByID.type == 78)
            {
                commonConfirmContext.icon = itemByID.icon;
            }

			commonConfirmContext.num = itemByID.num;
			commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
			commonConfirmContext.state = 1;
			managedViewEvent.Dispatch("!ShowCommonView");
		}

		private void OnAddDiamondCollect(TotalCollectItemConfig config, int dia)
		{
            // The purchase callback below sets state 1, so an item that was already bought returns
            // here.
            if (user.totalCollectMissionData.GetMissionState(config.id) > 0)
			{
				return;
			}
            int missionData = user.totalCollectMissionData.GetMissionData(config.id);
			// The cost is compared with the user's currency before any dialog; e.g. with 40 and
			// dia 50, the not-enough dialog opens instead.
			if (user.currency >= dia)
			{
				string shopIcon = "";
				// Types 0 to 5 pick a colour name for shopIcon; 6, 7 and any other type leave it
				// empty.
				switch (config.type)
				{
				case 0:
					shopIcon = "lightblue";
					break;
				case 1:
					shopIcon = "pink";
					break;
				case 2:
					shopIcon = "yellow";
					break;
				case 3:
					shopIcon = "red";
					break;
				case 4:
					shopIcon = "blue";
					break;
				case 5:
					shopIcon = "green";
					break;
                case 6:
                    break;
                case 7:
                    break;
				}
				commonConfirmContext.btnLabel = localizationService.GetText("common_confirm");
				commonConfirmContext.cancleBtnLabel = localizationService.GetText("ui_level_lock_fp_confirm_button_back");
				commonConfirmContext.num = dia;
				commonConfirmContext.shopIcon = shopIcon;
				// The tip text is prefixed with an NGUI colour tag.
				commonConfirmContext.descLabel = "[7E634DFF]" + config.tipstring;
				commonConfirmContext.titleLabel = localizationService.GetText("buy_collectmission_title");
				commonConfirmContext.callback = delegate
				{
					// Nothing is spent until this callback runs. It deducts by passing -dia to
					// HandleCurrency; for example, dia 50 on config 4 uses the source key
					// "CollectMission4".
					pitaya.syncEcnomicLaw(user.HandleCurrency(-dia, false, "CollectMission" + config.id, 1L), "CollectMission" + config.id, null);
					payCheckMissionDone.Dispatch(new MissionVO(3, 0, dia));
					user.totalCollectMissionData.SetMissionState(config.id, 1);
					view.RefreshTotalCollect();
                    refreshMissionSignal.Dispatch();
					saveUser.Dispatch(false);
                    Dictionary<string, string> dicPayLog1 = new Dictionary<string, string>();
                    dicPayLog1["type"] = "total_collect_pay";
                    dicPayLog1["id"] = config.id.ToString();
                    dicPayLog1["diamond"] = dia.ToString();
                    dicPayLog1["amount"] = 1.ToString();
                    // Two log entries are pushed, one for the diamond payment and one for the
                    // mission, each with amount "1".
                    pitaya.pushLog(dicPayLog1);
                    Dictionary<string, string> dicPayLog2 = new Dictionary<string, string>();
                    dicPayLog2["type"] = "total_collect_mission";
                    dicPayLog2["id"] = config.id.ToString();
                    dicPayLog2["amount"] = 1.ToString();
                    pitaya.pushLog(dicPayLog2);
				};
				commonConfirmContext.state = 16;
				managedViewEvent.Dispatch("!ShowCommonView");
			}
			else
			{
				commonConfirmContext.descLabel = localizationService.GetText("code_noenough_dia");
				commonConfirmContext.icon = "hud_d_icon";
				commonConfirmContext.num = 0;
				commonConfirmContext.state = 2;
				commonConfirmContext.callback = delegate
				{
                    // The callback clears completeHandler before opening the add-currency screen.
                    buyCurrencyEnvironment.completeHandler = null;
					managedViewEvent.Dispatch("!AddCurrency");
				};
				managedViewEvent.Dispatch("!ShowCommonView");
			}
		}

		private void OnGetAward(IReward reward, bool showConfirm, IMissionConfig mission)
		{
			// Uses the same crediting rules as MissionAwardMediator.OnGetAward: the magnitude of
			// the amount, the 999 cap for type 0, one store per type and nothing for unlisted
			// types.
			needSave = true;
			int rewardAmount = reward.GetMissionRewardNum(mission);
			if (rewardAmount < 0)
			{
				rewardAmount = -rewardAmount;
			}
			if (reward.type == 0)
			{
				if (rewardAmount > 999)
				{
					rewardAmount = 999;
				}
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
            if (showConfirm)
            {
                // The award sound plays here only together with the confirm dialog.
                audioService.Play(AudioId.MissionAwardGet);
                ShowAwardConfirm(reward, mission);
            }
            // Every claim is tracked as "completed" with the mission id, the mission type and the
            // user's maxLevelIndex, then saved, whether or not the dialog was shown.
            TrackMission.TrackMissionData data = new TrackMission.TrackMissionData();
            data.mission_id = mission.id;
            data.action_made = "completed";
            data.lvl = user.maxLevelIndex;
            data.mission_type = mission.missionType;
            trackMissionSignal.Dispatch(data);
            saveUser.Dispatch(false);
		}		

        private void ShowAwardConfirm(IReward reward, IMissionConfig mission)
        {
            commonConfirmContext.Reset();

            // The shown number repeats OnGetAward's derivation, e.g. -1200 for type 0 becomes 999,
            // so the dialog matches the credited amount.
            int rewardAmount = reward.GetMissionRewardNum(mission);
            if (rewardAmount < 0)
            {
                rewardAmount = -rewardAmount;
            }
            if (reward.type == 0 && rewardAmount > 999)
            {
                rewardAmount = 999;
            }
            int num2 = reward.GetMissionRewardNum(mission);
            commonConfirmContext.descLabel = mission.missionName;

            // Types 21, 81 and 78 use the reward's own icon; type 10 and unlisted types set none
            // after Reset.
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
            else if (reward.type == 3)
            {
                commonConfirmContext.icon = "hud_ga_icon" ;
            }
            else if (reward.type == 9)
            {
                commonConfirmContext.icon = "avatar_heart_icon";
            }
            else if (reward.type == 21 || reward.type == 81 || reward.type == 78)
            {
                commonConfirmContext.icon = reward.icon;
            }
            commonConfirmContext.num = rewardAmount;
            commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
            commonConfirmContext.state = 1;
            managedViewEvent.Dispatch("!ShowCommonView");
        }

		private void Cancel()
		{
			// No screen event is dispatched here; this only saves if needed and shows the
			// world-map avatars again.
			if (needSave)
			{
				saveUser.Dispatch(false);
				needSave = false;
			}		
            worldMapHideAvatarSignal.Dispatch(true);
            worldMapHideFriendAvatarSignal.Dispatch(true);
		}
	}
}
