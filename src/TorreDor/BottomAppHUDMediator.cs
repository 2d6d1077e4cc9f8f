/*
 * Connects the bottom HUD view to the player's data and the activity configuration. WireUp
 * subscribes the view's button events, the injected signals and the per-frame tick, and TearDown
 * removes the same handlers. RefreshView fills the view from user state, missions, events and
 * avatar, and enables keep-online counting. OnUpdate runs two timers: one prunes expired
 * time-limited boosts, the other adds online seconds and marks a reward as pending. Video-ad
 * availability is judged against a clock made from the last server date plus real seconds elapsed
 * since that date was synced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public class BottomAppHUDMediator : ManagedMediator<IBottomAppHUDView>
	{
		/// <summary>
		/// PlayerPrefs key holding the '|'-separated event string that was current when the player
		/// last opened the event selection. OnNewOpenEvent compares against it and
		/// SaveOpenEventString overwrites it.
		/// </summary>
		public static String EVENT_SAVE_PRE = "event_save_pre";

		[Inject]
		public IUser user { get; set; }

		[Inject]
		public UpdateMailSignal updateMaiSignal { get; set; }

		[Inject]
		public ILevelList levelList { get; set; }

        [Inject]
        public IThemeLevelList themeList { get; set; }

		[Inject]
		public IMiniCharDic miniCharDic { get; set; }

        [Inject]
        public IUnlockConfigList unlockConfig { get; set; }

        [Inject]
        public GetNewAvatarSignal getNewAvatarSignal { get; set; }

		[Inject]
		public IMissionConfigList missionConfigs { get; set; }

		[Inject]
		public RefreshMissionSignal refreshMissionSignal { get; set; }

		[Inject]
		public RefreshActivityMissionNumSignal refreshActivityMissionNumSignal{ get; set; }

		[Inject]
		public UpdateWorldMapStartLevel updateWorldMapStartLevel { get; set; }

		[Inject]
		public ICharacterInfoList avatarList { get; set; }

		[Inject]
		public UpdateAvatarProfileSignal updateAvatarProfileSignal { get; set; }

		[Inject]
		public RefreshGachaTipSignal refreshGachaTipSignal { get; set; }

		[Inject]
		public UpdateAppUISignal updateAppUI { get; set; }

		[Inject]
		public TrackBoostSignalCrossContex trackBoostCorssContex { get; set; }

		[Inject]
		public TrackBoostSignal trackBoostSignal { get; set; }

		[Inject]
		public IUIState uiState { get; set; }

		[Inject]
		public IPricing pricing { get; set; }

		[Inject]
		public IActivityConfig activity { get; set; }

		[Inject]
		public ICommonConfirm commonConfirmContext { get; set; }

		[Inject]
		public UpdateEventShopCurrency updateEventCurrency { get; set; }

		[Inject]
		public Pitaya.Services.IPitayaService pitayaService { get; set; }

		[Inject]
		public SaveUserSignal saveUser { get; set; }

		[Inject]
		public SocialIDLoginStatusChangedSignal socialIDLoginStatusChanged { get; set; }

		[Inject]
		public MissionDoneSignal missionDone{ get ; set ;}

		[Inject]
		public IAdConfigDic adConfigDic { get ; set ;}

		[Inject]
		public IRewardDic rewardDic { get ;set ; }

		[Inject]
		public IRewardHelper rewardHelper { get; set; }

		[Inject]
		public EventMapEntranceIconSignal eventMapEntranceIconSignal { get; set; }
		[Inject]
		public Pitaya.Services.IPitayaService pitaya { get; set; }

		[Inject]
		public IPayCheckActivityConfigList payCheckActivityConfigList { get; set; }

		[Inject]
		public INewActivityConfigList newActivityConfigList { get; set; }

		[Inject]
		public ITotalCollectActivityConfigList totalCollectActivityConfigList{ get; set; }

		[Inject]
		public ITickService tickService { get; set; }

		/// <summary>
		/// Seconds between boost-expiry checks; that check only runs while the view is visible.
		/// </summary>
		const float UPDATE_INTERVAL = 2.0f;
		/// <summary>
		/// Seconds of focused play between keep-online progress updates.
		/// </summary>
		const float CHECKONLINEINTERVAL = 1.0f;

		[Inject]
		public IOnLineActivityConfigList onLineActivityConfigList{ get; set; }
		/// <summary>
		/// Collects frame time toward UPDATE_INTERVAL and is reset to 0 after each check, so any
		/// overshoot is dropped.
		/// </summary>
		private float _timeElapse = 0;
		/// <summary>
		/// Set from activity.GetEventString in RefreshView before OnNewOpenEvent reads it.
		/// </summary>
		private String eventOpenString = "";

		/// <summary>
		/// Keeps the remainder past each whole CHECKONLINEINTERVAL, so fractional frame time
		/// carries over to the next update.
		/// </summary>
		float onlineFloat = 0;
		/// <summary>
		/// Stays false until RefreshView has run outside loading, so no online seconds are counted
		/// before the HUD has been filled once.
		/// </summary>
		private bool beginRefreshOnLine = false;


		/// <summary>
		/// Every handler added here has a matching removal in TearDown; a subscription added
		/// without one would keep calling this mediator after teardown.
		/// </summary>
		protected override void WireUp()
		{
			tickService.onFrameUpdate += OnUpdate;
			view.onShowInbox+= ShowInbox;
			view.onShowBoostShop+= ShowBoostShop;
			view.onGacha+= OnGacha;
			view.onEventGacha += OnEventGacha;
			view.onAvatar += OnAvatar;
			view.onMission += OnMission;
			view.onPuzzle+= OnPuzzle;
			view.onFriend += OnFriend;
			view.onSetting += OnSetting;
			view.onEventIn += OnEventIn;
			view.onEventOut += OnEventOut;
			view.onEventShop += OnEventShop;
			view.onJumpTheme += OnJumpTheme;
			view.onClickDiamondPackagesShopCallBack += OnClickDiamondPackagesShop;
			view.onOfficialRank += OnOfficialRank;
			view.onActivityReward += OnActivityReward;
			view.onVedioAdFinish += OnVedioAdFinish;
			view.onShowVedioAd += OnShowVedioAd;
			view.onShowOfferWall += OnShowOfferWall;
			view.onOfferWallFinish += OnOfferWallFinish;
			view.onGetKeepOnlineReward += OnGetKeepOnlineReward;
			updateEventCurrency.AddListener (onUpdateEventCurrency);
			getNewAvatarSignal.AddListener(OnGetNewAvatar);
			refreshMissionSignal.AddListener(RefreshMissionNum);
			refreshActivityMissionNumSignal.AddListener(RefreshActivityMissionNum);
			updateWorldMapStartLevel.AddListener(OnUpdateWorldMapStartLevel);
			updateAvatarProfileSignal.AddListener(OnUpdateAvatarProfile);
			refreshGachaTipSignal.AddListener(RefreshGachaTip);
			updateAppUI.AddListener(RefreshUI);
			trackBoostCorssContex.AddListener(OnCrossContexTrackBoost);
			socialIDLoginStatusChanged.AddListener(OnSocialIDLoginStatusChanged);
			eventMapEntranceIconSignal.AddListener(OnEnterEventMap);
		}

        /// <summary>
        /// Removes the same view events, tick handler and signal listeners that WireUp added.
        /// </summary>
        protected override void TearDown() {
            view.onShowInbox-= ShowInbox;
			view.onShowBoostShop -= ShowBoostShop;
			view.onGacha -= OnGacha;
			view.onEventGacha -= OnEventGacha;
			view.onAvatar -= OnAvatar;
			view.onPuzzle -= OnPuzzle;
			view.onSetting -= OnSetting;
			view.onMission-= OnMission;
			view.onEventIn -= OnEventIn;
			view.onEventOut -= OnEventOut;
			view.onEventShop -= OnEventShop;
			view.onJumpTheme -= OnJumpTheme;
			view.onClickDiamondPackagesShopCallBack -= OnClickDiamondPackagesShop;
			view.onOfficialRank -= OnOfficialRank;
			view.onActivityReward -= OnActivityReward;
			view.onVedioAdFinish -= OnVedioAdFinish;
			view.onShowVedioAd -= OnShowVedioAd;
			view.onShowOfferWall -= OnShowOfferWall;
			view.onOfferWallFinish -= OnOfferWallFinish;
			view.onGetKeepOnlineReward -= OnGetKeepOnlineReward;
			view.onFriend -= OnFriend;
			tickService.onFrameUpdate -= OnUpdate;
			updateEventCurrency.RemoveListener (onUpdateEventCurrency);
			getNewAvatarSignal.RemoveListener(OnGetNewAvatar);
			refreshMissionSignal.RemoveListener(RefreshMissionNum);
			updateWorldMapStartLevel.RemoveListener(OnUpdateWorldMapStartLevel);
			updateAvatarProfileSignal.RemoveListener(OnUpdateAvatarProfile);
			refreshGachaTipSignal.RemoveListener(RefreshGachaTip);
			refreshActivityMissionNumSignal.RemoveListener(RefreshActivityMissionNum);
			updateAppUI.RemoveListener(RefreshUI);
			trackBoostCorssContex.RemoveListener (OnCrossContexTrackBoost);
			socialIDLoginStatusChanged.RemoveListener(OnSocialIDLoginStatusChanged);
			eventMapEntranceIconSignal.RemoveListener(OnEnterEventMap);
		}

		/// <summary>
		/// The two timers are independent. The boost check needs the view to be visible. The online
		/// timer needs the keep-online activity, a completed RefreshView and game focus. Example
		/// with deltas of 0.7: onlineFloat goes 0.7, then 1.4, which triggers a refresh and leaves
		/// 0.4, then 1.1, which triggers a refresh and leaves 0.1. A single large delta such as 3.0
		/// triggers only one refresh and leaves 2.0 to be used up on later frames.
		/// </summary>
		private void OnUpdate(float deltaTime)
		{
			if (this._viewState == UIFlow.ViewState.Visible)
			{
				_timeElapse += deltaTime;
				// The comparison is strict, so exactly 2.0 seconds waits one more frame.
				if (_timeElapse > UPDATE_INTERVAL)
				{
					CheckTimeLimitedBoost();
					_timeElapse = 0;
				}
			}
			if (activity.keepOnline && beginRefreshOnLine && GlobalSinglton.Instance.gameFocused)
			{
				onlineFloat += deltaTime;
				if (onlineFloat >= CHECKONLINEINTERVAL)
				{
					onlineFloat -= CHECKONLINEINTERVAL;
					RefreshOnlineState();
				}
			} 
		}

		/// <summary>
		/// Returns early while a reward is pending (currentId != 0), so no seconds are added until
		/// that reward is claimed. Otherwise it adds seconds, then picks the smallest id whose
		/// recorded time has reached its requirement and which is above hasGotId. Example: ids 1, 2
		/// and 3 need 60, 300 and 600 seconds and hasGotId is 1; once id 2 reaches 300, currentId
		/// becomes 2. The user is saved only when a reward has become pending.
		/// </summary>
		private void RefreshOnlineState()
		{
			if (user.keepOnlineData.currentId != 0)
			{
				return;
			}
			user.keepOnlineData.AddMissionSecond(onLineActivityConfigList);
			foreach (var item in onLineActivityConfigList.DailyMissionConfigs)
			{
				// Because currentId is 0 on entry, the `item.id < currentId` test keeps the
				// smallest qualifying id whatever the order of the config list.
				if (user.keepOnlineData.GetMissionData(item.id) >= item.time && user.keepOnlineData.hasGotId < item.id
					&& (user.keepOnlineData.currentId == 0 || item.id < user.keepOnlineData.currentId))
				{
					user.keepOnlineData.currentId = item.id;
				}
			}
			if (user.keepOnlineData.currentId != 0)
			{
				saveUser.Dispatch (false);
			}
		}

		/// <summary>
		/// For each boost type, repeatedly finds the earliest expiry timestamp and removes it while
		/// it is before the current server second. The loop stops when the list is empty or its
		/// earliest entry has not yet expired. Remove drops only one occurrence per pass, so
		/// duplicate timestamps are removed over later passes. Only list contents change, not the
		/// dictionary being enumerated.
		/// </summary>
		void CheckTimeLimitedBoost(){

			foreach (KeyValuePair<BoostType,List<long>> kv in user.timeLimitedBoosts){
				bool hasCheck = true;
				while (hasCheck) {

					hasCheck = false;
					if( kv.Value.Count > 0 )
					{
						long minLong = kv.Value [0];
						foreach (long v in kv.Value)
						{
							if (minLong > v) {
								minLong = v;
							}
						}

						if( minLong < pitaya.GetCurrentServerTimestampSeconds() )
						{
							kv.Value.Remove(minLong);
							hasCheck = true;
						}
					}
				} 
			}

		}

		/// <summary>
		/// Responds to entering or leaving the event map by updating the event-shop currency, icon
		/// and activity, the event and video-ad buttons, the new-event badge and the puzzle badges.
		/// </summary>
		void OnEnterEventMap(bool isInEvent) {

            view.eventShopCurrency = user.eventShopData.GetEventCurrency(activity.eventShopEventID);

            if(activity.eventShopEventID > 0)
            {
                view.SetEventShopIcon(activity.eventShopEventID);
            }
            view.SetEventShopActivity(activity);
            view.SetActivity(activity);

            view.SetEventBt(isInEvent);
			view.SetVideoAdBt(isInEvent, newActivityConfigList);
            NGUIMask.CurrentInstance.LockUI(2);
            view.SetEventNewOpen(OnNewOpenEvent());
            view.SetPuzzleNew(user.hasPuzzleNew, user.hasMainPuzzleNew, user.HasSharePuzzleAward(), user.puzzleNew.Count, user.puzzleNewMain.Count);
            
        }

		/// <summary>
		/// Returns true as soon as any event start level has zero stars, and false when all of them
		/// have at least one star.
		/// </summary>
		bool OnGetEventLevelNew()
		{
		   foreach (int id in LevelType.EVENT_START_LEVELS)
		   {
		     if (user.GetStars(id) == 0)
		     {
		       return true;
		     }
		   }
		   return false;
		}

        /// <summary>
        /// Reports a new event only when a saved string exists and some segment of eventOpenString
        /// does not appear in it. Contains is a substring test, so a segment counts as seen if its
        /// text appears anywhere in the saved value. When nothing was ever saved, the result is
        /// false.
        /// </summary>
        bool OnNewOpenEvent()
        {
            if (PlayerPrefs.HasKey(EVENT_SAVE_PRE))
            {
                String savedString = PlayerPrefs.GetString(EVENT_SAVE_PRE);
                String[] todayString = eventOpenString.Split(new char[]{'|'});
                foreach (var todayEvent in todayString)
                {
                    if (!savedString.Contains(todayEvent))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stores the activity's current event string, not the eventOpenString field, so the badge
        /// stays off until the activity reports a segment not yet saved.
        /// </summary>
        void SaveOpenEventString()
        {
            String todayString = activity.GetEventString();
            PlayerPrefs.SetString(EVENT_SAVE_PRE, todayString);
            PlayerPrefs.Save();
        }

		/// <summary>
		/// RefreshView also calls this with the current login state, so the mission-done signal is
		/// dispatched on every refresh while logged in, not only on a login change.
		/// </summary>
		void OnSocialIDLoginStatusChanged(bool isLogin){
			if(isLogin){
				missionDone.Dispatch(new MissionVO(13,0,1,true));
			}
		}

		/// <summary>
		/// Uses ad config 1. The ad branch mutes audio (OnVedioAdFinish restores it), records the
		/// watch time, increments the daily count and saves. It then either disables the button
		/// once the count reaches config.times or shows a countdown to now plus config.interval.
		/// Playback is queued on the main thread 0.2 seconds later, and tracking runs afterwards.
		/// When no ad is ready, a tip-only dialog is shown instead.
		/// </summary>
		void OnShowVedioAd(){
            IAdConfig config = adConfigDic.GetAdConfig(1);
            IReward reward = rewardDic.GetItemByID(config.rewardID);

			if (AdService.Instance != null && AdService.Instance.IsAdReady ()) {
				audioService.SetUserPreferences(false, false);
                view.ConfirmShowVedioAd();
                user.AddLocalMail(config.mid, -1);
				// Estimates the current server time. Example: serverDate is 10:00:00, synced when
				// realtimeSinceStartup was 100; at realtime 160 this gives 10:01:00.
				DateTime now = pitayaService.serverDate.AddSeconds(Time.realtimeSinceStartup - pitayaService.gameTimeOfLastSynServer);
                DateTime nextTime = now.AddSeconds(config.interval);

				// Stored with DateTime.ToString and read back with DateTime.Parse in
				// RefreshAdView, both using the current culture.
				user.lastVedioAdDateTime = now.ToString();
				user.lastVedioAdTimes ++;
				saveUser.Dispatch (false);
                if(user.lastVedioAdTimes >= config.times)
                {
                    view.SetVedioAdActive(false, now, now, true);
                }
                else
                {
                    view.SetVedioAdActive(true, now, nextTime, false);
                }

                Loom.QueueOnMainThread(() => {
					AdService.Instance.PlayAd("HUD");
                }, 0.2f);

                // appsfly stat
                try
                {
                    Dictionary<string, string> afDic = new Dictionary<string, string>();
                    afDic.Add("af_quantity", reward.num.ToString());
                    AppsFlyerSDK.AppsFlyer.trackRichEvent("af_get_diamonds_by_watch_video_ad", afDic);
                }
                catch (Exception e)
                {
                    Debug.LogError("AppsFlyer:trackRichEvent Error");
                }

                // logpoint stat
                Dictionary<string, string> stat = new Dictionary<string, string>();
                stat["type"] = "watch_video_diamond";
                stat["amount"] = "1";
                pitayaService.pushLog(stat);


            }
            else
            {
                // Shared tip-only dialog: set the fields of commonConfirmContext, then dispatch
                // "!ShowCommonView".
                commonConfirmContext.btnLabel = localizationService.GetText("code_yes");
                commonConfirmContext.descLabel = localizationService.GetText("ad_adver_notok");
                commonConfirmContext.titleLabel = "";
                commonConfirmContext.callback = delegate(){};
                commonConfirmContext.state = CommonConfirmUIState.STATE_TIP_ONLY;
                managedViewEvent.Dispatch("!ShowCommonView");
            }
		}

		/// <summary>
		/// Restores the music and sound preferences that were muted before the ad played.
		/// </summary>
		void OnVedioAdFinish(){
			audioService.SetUserPreferences(user.hasMusic, user.hasSound);
		}

        void OnOfferWallFinish()
        {
            audioService.SetUserPreferences(user.hasMusic, user.hasSound);
        }

		/// <summary>
		/// Checks run in a fixed order: activity closed, then no reward pending while rewards
		/// remain, then all rewards already claimed. Only when all three pass is the pending reward
		/// granted. GetMinMaxId reads element 0, so DailyMissionConfigs must not be empty, and it
		/// runs before the activity check.
		/// </summary>
		void OnGetKeepOnlineReward()
		{
			int minId, maxId;
			GetMinMaxId(onLineActivityConfigList.DailyMissionConfigs, out minId, out maxId);
			// All rewards count as claimed when the last claimed id equals the largest configured
			// id.
			bool isTodayAllGot = user.keepOnlineData.hasGotId == maxId;
			if (!activity.keepOnline) {
                commonConfirmContext.btnLabel = localizationService.GetText ("code_yes");
                commonConfirmContext.descLabel = localizationService.GetText ("keep_online_notopen");
                commonConfirmContext.titleLabel = "";
                commonConfirmContext.callback = delegate () {
                };
                commonConfirmContext.state = CommonConfirmUIState.STATE_TIP_ONLY;
                managedViewEvent.Dispatch ("!ShowCommonView");
                return;
			}

			if (user.keepOnlineData.currentId == 0 && !isTodayAllGot) {
                commonConfirmContext.btnLabel = localizationService.GetText ("code_yes");
                commonConfirmContext.descLabel = localizationService.GetText ("keep_online_notok");
                commonConfirmContext.titleLabel = "";
                commonConfirmContext.callback = delegate () {
                };
                commonConfirmContext.state = CommonConfirmUIState.STATE_TIP_ONLY;
                managedViewEvent.Dispatch ("!ShowCommonView");
                return;
			}
			if (isTodayAllGot) {
                commonConfirmContext.btnLabel = localizationService.GetText ("code_yes");
                commonConfirmContext.descLabel = localizationService.GetText ("keep_online_done");
                commonConfirmContext.titleLabel = "";
                commonConfirmContext.callback = delegate () {
                };
                commonConfirmContext.state = CommonConfirmUIState.STATE_TIP_ONLY;
                managedViewEvent.Dispatch ("!ShowCommonView");
				return;
			}

			// Grants the pending reward, records it as the last claimed id and clears currentId so
			// that RefreshOnlineState resumes counting. It then refreshes the keep-online widget,
			// saves and logs. The reward popup is built last.
			OnLineItemConfig item = onLineActivityConfigList.GetItemById(user.keepOnlineData.currentId);
			rewardHelper.AddRewardByID(item.rewardId, false);
            
			user.keepOnlineData.hasGotId = user.keepOnlineData.currentId;
            user.keepOnlineData.currentId = 0;
			RefreshKeepOnline();
			saveUser.Dispatch(false);

			Dictionary<string, string> stat = new Dictionary<string, string>();
			stat["type"] = "keep_online_reward";
			stat["mission"] = item.id.ToString();
			pitaya.pushLog(stat);


			IReward reward = rewardDic.GetItemByID(item.rewardId);
            int rewardAmount = reward.num;
            // A negative reward amount is displayed as positive, for example -50 becomes 50.
            if(rewardAmount < 0)
            {
                rewardAmount = -rewardAmount;
            }

            // Reset runs before the icon popup is filled, so fields set by earlier tip dialogs are
            // not carried over.
            commonConfirmContext.Reset();
            commonConfirmContext.descLabel = localizationService.GetText (item.tips);
            commonConfirmContext.icon = reward.icon;
            commonConfirmContext.num = rewardAmount;
            commonConfirmContext.btnLabel = localizationService.GetText ("code_ok");
            commonConfirmContext.state = CommonConfirmUIState.STATE_WITH_ICON;
			managedViewEvent.Dispatch("!ShowCommonView");
		}

        /// <summary>
        /// Mutes audio only when the offer wall opens (OnOfferWallFinish restores it). The user is
        /// saved in both branches.
        /// </summary>
        void OnShowOfferWall()
        {  
            if(AdService.Instance != null && AdService.Instance.IsOfferWallReady()) {
                audioService.SetUserPreferences(false, false);
                AdService.Instance.ShowOfferWall();
            }else{
                commonConfirmContext.btnLabel = localizationService.GetText("code_yes");
                commonConfirmContext.descLabel = localizationService.GetText("ad_adver_notok");
                commonConfirmContext.titleLabel = "";
                commonConfirmContext.callback = delegate(){};
                commonConfirmContext.state = CommonConfirmUIState.STATE_TIP_ONLY;
                managedViewEvent.Dispatch("!ShowCommonView");
            }
            saveUser.Dispatch(false);


        }

		/// <summary>
		/// Deactivates the current view's GameObject before dispatching the world-map drag signal.
		/// </summary>
		protected override void OnHide()
		{
			((WireableView)(object)_managedView.currentView).gameObject.SetActive(false);
			worldMapDragSignal.Dispatch();
		}

		private void OnCrossContexTrackBoost(TrackBoosts.TrackBoostData boostTrackData){
			trackBoostSignal.Dispatch (boostTrackData);
		}

		public void OnJumpTheme()
		{
			audioService.Play(AudioId.NeutralButton);
			managedViewEvent.Dispatch(_screenId + "!ShowThemeJump");
		}

		/// <summary>
		/// While a loading handler exists, the view is only hidden. Otherwise the order matters:
		/// the new-day checks run before RefreshMissionNum, so counts reflect any reset.
		/// eventOpenString is set before OnNewOpenEvent reads it, and RefreshKeepOnline runs before
		/// the tip uses keepOnlineNewDay. The ad and login steps after this block run in both
		/// cases.
		/// </summary>
		public override void RefreshView()
		{
			if( LoadingHandler.CurrentInstance != null ){
				view.HideWhenLoading ();
			}else{
				view.ShowAfterLoading ();
				view.Refresh ();
				updateMaiSignal.Dispatch();
				ShowNewTip();
				ShowStarNum();
				user.missionData.CheckIsNewDay(missionConfigs);
				bool isNewDay = user.keepOnlineData.CheckIsNewDay(onLineActivityConfigList);
				view.keepOnlineNewDay = isNewDay;
				if (isNewDay)
				{
					// On a new keep-online day the save is queued 3 seconds later instead of being
					// dispatched at once.
					Loom.QueueOnMainThread(() => {
						saveUser.Dispatch(false);
					}, 3);
				}
				RefreshMissionNum();
				view.UnlockEntry(unlockConfig, user.maxLevelIndex);
				view.SetPuzzleNew(user.hasPuzzleNew, user.hasMainPuzzleNew, user.HasSharePuzzleAward(), user.puzzleNew.Count, user.puzzleNewMain.Count);
				RefreshAvatar ();
				RefreshGachaTip();
				view.eventShopCurrency = user.eventShopData.GetEventCurrency(activity.eventShopEventID);
				view.SetEventShopActivity(activity);
				view.SetActivity (activity);

				if (activity.eventShopEventID > 0){
					view.SetEventShopIcon(activity.eventShopEventID);
				}

				view.SetEventBt(uiFlow.screenStack.Contains("EventWorldMap"));
				view.SetVideoAdBt(uiFlow.screenStack.Contains("EventWorldMap"), newActivityConfigList);
				view.SetDiamondPackagesShop (activity.isDiamondPackagesShopOpened,ShouldShowDiamondShopSale());
				view.SetSendAvatarHeart (activity.sendHeartActivity);
				eventOpenString = activity.GetEventString();
				view.SetEventNewOpen(OnNewOpenEvent());
				beginRefreshOnLine = true;
				RefreshKeepOnline();
				view.ShowKeepOnlineTip(view.keepOnlineNewDay);
			}

            // Starts with the ad button inactive. When ads are on, an async server-date request is
            // made if not yet connected, whose callback calls RefreshAdView again. RefreshAdView
            // also runs immediately with the clock values already stored.
            view.SetVedioAdActive(false, System.DateTime.Now, System.DateTime.Now, true);
            if (adConfigDic.IsAdOn())
            {
                if (!pitayaService.isServerConect)
                {
                    pitayaService.getServerDate(RespGetServerDate);
                }
                RefreshAdView();
            }

			OnSocialIDLoginStatusChanged (pitayaService.IsLoggedIn ());
		}

        /// <summary>
        /// Only status 200 updates the clock. The content seconds are multiplied to milliseconds,
        /// converted and shifted by a fixed 9 hours, and the real-time anchor is recorded before
        /// both widgets are refreshed. A parse failure is logged as a warning and leaves the
        /// earlier clock unchanged.
        /// </summary>
        private void RespGetServerDate(string json)
        {
            try
            {
                JSONNode node = JSON.Deserialize(json);

                if (node.GetInt("status", 0) == 200)
                {
                    long serverTime = node.GetLong("content", 0);
                    pitayaService.serverDate = pitayaService.DateTimeFromUnixTimestampMillis(serverTime * 1000).AddHours(9);
                    pitayaService.gameTimeOfLastSynServer = Time.realtimeSinceStartup;
                    pitayaService.isServerConect = true;
                    RefreshAdView();
					RefreshKeepOnline();
                }
            }
            catch (Exception e)
            {
                Log.Warning("Failed to parse getServerTime : " + json, e.Message);
            }
        }

        /// <summary>
        /// No recorded watch means the button is active now. On the same calendar day, reaching
        /// config.times disables it; otherwise it shows a countdown to the last watch plus the
        /// interval. Example: interval 600, last watch 10:00; at 10:05 it counts down to 10:10, and
        /// at 10:15 it is active. A clock earlier than a watch on another day disables it. A later
        /// day resets the count to 0 and queues a save.
        /// </summary>
        private void RefreshAdView()
        {
            DateTime now = pitayaService.serverDate.AddSeconds(Time.realtimeSinceStartup - pitayaService.gameTimeOfLastSynServer);
            IAdConfig config = adConfigDic.GetAdConfig(1);

            if (string.IsNullOrEmpty(user.lastVedioAdDateTime))
            {
                view.SetVedioAdActive(true, now, now, false);
            }
            else
            {
                // Fallback for an unparseable stored time. Since now is not earlier than
                // serverDate, a bad value lands on the later-day branch and resets the count.
                DateTime lastTimeDate = pitayaService.serverDate.AddDays(-2);
                try
                {
                    lastTimeDate = DateTime.Parse(user.lastVedioAdDateTime);
                }
                catch (Exception e)
                {
                    // do nothing
                }
                if (now.ToString("yyyyMMdd") == lastTimeDate.ToString("yyyyMMdd"))
                {
                    if (user.lastVedioAdTimes >= config.times)
                    {
                        view.SetVedioAdActive(false, now, now, true);
                    }
                    else
                    {
                        DateTime nextTime = lastTimeDate.AddSeconds(config.interval);
                        if (now >= nextTime)
                        {
                            view.SetVedioAdActive(true, now, now, false);
                        }
                        else
                        {
                            view.SetVedioAdActive(true, now, nextTime, false);
                        }
                    }
                }
                else if (now < lastTimeDate) // error time, user may change the locale time
                {
                    view.SetVedioAdActive(false, now, now, true);
                }
                else
                {
                    user.lastVedioAdTimes = 0;
                    Loom.QueueOnMainThread(() => {
                        saveUser.Dispatch(false);
                    }, 0.2f);
                    view.SetVedioAdActive(true, now, now, false);
                }
            }
        }
		/// <summary>
		/// First raises each mission's recorded seconds to the PlayerPrefs value whenever that
		/// value is ahead by at least 5. Example: prefs 120 and data 100 gives 120; data 118 stays
		/// 118. It then shows the first mission if none is claimed, the next id above hasGotId
		/// while some remain, or the largest id once all are claimed. When the activity is closed,
		/// fixed placeholder values are shown.
		/// </summary>
		void RefreshKeepOnline()
		{
			if (activity.keepOnline)
			{
				int state = PlayerPrefs.GetInt("KEEPONLINESTATE", 0);
				foreach (var item in onLineActivityConfigList.DailyMissionConfigs)
				{
					if (state - user.keepOnlineData.GetMissionData(item.id) >= 5)
					{
						user.keepOnlineData.SetMissionData(item.id, state);
					}
				}
				int minId = 0, maxIdComplete = 0;
				GetMinMaxId(onLineActivityConfigList.DailyMissionConfigs, out minId, out maxIdComplete);
				OnLineItemConfig showing;
				if (user.keepOnlineData.hasGotId == 0)
				{
					showing = onLineActivityConfigList.GetItemById(minId);
				}
				else if (user.keepOnlineData.hasGotId < maxIdComplete)
				{
					int id = GetMinExceptId(onLineActivityConfigList.DailyMissionConfigs, user.keepOnlineData.hasGotId);
					showing = onLineActivityConfigList.GetItemById(id);
				}
				else
				{
					showing = onLineActivityConfigList.GetItemById(maxIdComplete);
				}
				IReward reward = rewardDic.GetItemByID(showing.rewardId);
				view.SetKeepOnlineState(true, user.keepOnlineData.hasGotId != maxIdComplete,
										user.keepOnlineData.currentId != 0, showing.time, user.keepOnlineData.GetMissionData(showing.id), reward.icon, showing.btnName);
			}
			else
			{
                view.SetKeepOnlineState(false, false, false, 0, 0, "item_in_18", "btn_qie");
			}
		}

		/// <summary>
		/// Finds the smallest and largest ids regardless of list order, for example [3, 1, 2] gives
		/// 1 and 3. The list must not be empty.
		/// </summary>
		void GetMinMaxId(List<OnLineItemConfig> dailyConfigs, out int min, out int max)
		{
			min = max = dailyConfigs[0].id;
			foreach (OnLineItemConfig item in dailyConfigs)
			{
				if (min > item.id)
				{
					min = item.id;
				}
				if (max < item.id)
				{
					max = item.id;
				}
			}
		}

		/// <summary>
		/// Returns the smallest id strictly above biggerThan, or biggerThan itself when no id is
		/// larger. With ids [1, 2, 3], an input of 1 returns 2 and an input of 3 returns 3.
		/// </summary>
		int GetMinExceptId(List<OnLineItemConfig> dailyConfigs, int biggerThan)
		{
			int min = biggerThan;
			List<int> idsBigger = new List<int>();
			foreach (OnLineItemConfig item in dailyConfigs)
			{
				if (item.id > biggerThan)
				{
					idsBigger.Add(item.id);
				}
			}
			if (idsBigger.Count > 0)
			{
				min = idsBigger[0];
				foreach (int id in idsBigger)
				{
					if (min > id)
					{
						min = id;
					}
				}
			}
			return min;
		}

		/// <summary>
		/// Re-reads the currency for the event currently set in the activity config.
		/// </summary>
		void onUpdateEventCurrency(){
			view.eventShopCurrency = user.eventShopData.GetEventCurrency (activity.eventShopEventID);
		}

		/// <summary>
		/// Refreshes only the puzzle badges and the gacha tip, not the whole HUD.
		/// </summary>
		private void RefreshUI(){
            view.SetPuzzleNew(user.hasPuzzleNew, user.hasMainPuzzleNew, user.HasSharePuzzleAward(), user.puzzleNew.Count, user.puzzleNewMain.Count);
            RefreshGachaTip();
		}

		/// <summary>
		/// The tip shows when coins cover twice the gacha cost or any ticket is held. Example: cost
		/// 100 and 200 coins shows it; 199 coins with no tickets does not.
		/// </summary>
		private void RefreshGachaTip(){
			bool canGetGachaFreeChance = user.coin >= pricing.gachaCoinCost*2 || user.gachaData.gachaTicket > 0 || user.gachaData.specialTicketNum>0;
			view.ShowGachaTip (canGetGachaFreeChance);
		}

		/// <summary>
		/// Adds the claimable counts from daily, united and pay-check missions, plus total-collect
		/// missions only while that activity is on. It then updates the united bubble.
		/// </summary>
		private void RefreshMissionNum()
		{
			int data = user.missionData.GetRewardCount(missionConfigs.DailyMissionConfigs) + user.missionData.GetRewardCount(missionConfigs.UnitedMissions);
			int missionNum = user.payCheckMissionData.GetRewardCount (payCheckActivityConfigList.GetAwardeItem ()) + data;
			int totalCollectNum = 0;
			if(activity.totalCollect)
			{
				totalCollectNum = user.totalCollectMissionData.GetRewardCount (totalCollectActivityConfigList.GetConfigByControlId (activity.totalCollectControlId));
			}
			view.RefreshMissionNum (missionNum + totalCollectNum);
			RefrshUnitedMission();
		}
	    /// <summary>
	    /// Outside the event map the view's count is left as it was.
	    /// </summary>
	    private void RefreshActivityMissionNum()
	    {
            if (levelList.isInEventMap)
            {
                int number = user.activityRewardMissionData.GetRewardCount(newActivityConfigList.GetConfigListByActivityId(activity.currentEventMapId));
                view.RefreshActivityMissionNum(number);
            }
	    }

		/// <summary>
		/// The bubble shows if any united mission's value is below 2000. An empty id list leaves it
		/// hidden.
		/// </summary>
		private void RefrshUnitedMission(){
			bool refreshed = false;
			for (int i = 0; i < activity.UnitedIds.Count; i++) {
				if(user.missionData.GetMissionData(activity.UnitedIds[i])<2000){
					refreshed = true;
					break;
				}
			}			
			view.RefreshUniteBubble(refreshed);
		}

        /// <summary>
        /// In the event map the event start level is refreshed through WorldMapActivity first and
        /// the event area start level is used; otherwise the player's current map start level is
        /// used.
        /// </summary>
        private void ShowStarNum()
        {
            int levelId = 0;
            if(uiFlow.screenStack.Contains("EventWorldMap"))
            {
                WorldMapActivity.updateStartLevelId(activity);
                levelId = LevelType.EVENT_AREAR_START_LEVEL;
            }
            else
            {
                levelId = user.currentMapStartLevel;
            }

            OnUpdateWorldMapStartLevel(levelId);
        }

		private void OnUpdateWorldMapStartLevel(int mapStartLevel){
			int starCount = GetStarsOfTheme (mapStartLevel);
			IThemeLevel theme = themeList.getThemeByLevel (mapStartLevel);
			view.SetStarNum(starCount, theme, mapStartLevel);
		}

		/// <summary>
		/// Counts stars over [start_level, start_level + star / 3) using integer division. Example:
		/// start_level 1 and star 60 give the range 1 to 21, which covers indexes 1 to 20.
		/// </summary>
		private int GetStarsOfTheme(int mapStartLevel){
			IThemeLevel theme = themeList.getThemeByLevel (mapStartLevel);
			int starNum = GetStarsOfLevelRange (theme.start_level, theme.start_level + theme.star / 3);
			return starNum;
		}
		/// <summary>
		/// Ids at or above 13000 are lowered by 10000 before EVENT_BASE_LEVEL is subtracted to get
		/// list indexes. The range is half-open and cut at the list length, and a start past the
		/// end returns 0.
		/// </summary>
		private int GetEventStarsOfLevelRange(int start, int end)
		{
			if (start >= 13000){
				start -= 10000;
			}
			if (end >= 13000){
				end -= 10000;
			}

			start -= LevelType.EVENT_BASE_LEVEL;
			end -= LevelType.EVENT_BASE_LEVEL;
			List<int> starList = user.eventLevelStars;
			if (start >= starList.Count)
			{
				return 0;
			}
			int total = 0;
			for (int i = start; i < starList.Count && i < end; i++)
			{
				total += starList[i];
			}
			return total;
		}

		/// <summary>
		/// Event levels are delegated to the event routine. Other ids at or above 10000 are lowered
		/// by 9000, for example 10010 becomes 1010, and they are then summed like the event range.
		/// </summary>
		private int GetStarsOfLevelRange(int start, int end)
		{
			if (LevelType.IsEventLevel (start)) {
				return GetEventStarsOfLevelRange (start, end);
			}

			if (start >= 10000) {
				start -= 9000;
			}

			if (end >= 10000) {
				end -= 9000;
			}

			List<int> starList = user.levelStars;
			if (start >= starList.Count)
			{
				return 0;
			}
			int total = 0;
			for (int i = start; i < starList.Count && i < end; i++)
			{
				total += starList[i];
			}
			return total;
		}

		/// <summary>
		/// Each plain navigation handler plays the neutral button sound and then dispatches its
		/// screen event.
		/// </summary>
		private void ShowInbox()
		{
			audioService.Play(AudioId.NeutralButton);
			managedViewEvent.Dispatch("!ShowInbox");
		}

		private void ShowBoostShop()
		{
			audioService.Play(AudioId.NeutralButton);
			managedViewEvent.Dispatch("!ShowItemShop");
		}

		void OnAvatar(){
			audioService.Play(AudioId.NeutralButton);
			managedViewEvent.Dispatch(_screenId+"!ShowAvatar");
		}

		/// <summary>
		/// Gated entry: if the unlock level is above the player's highest level, a tip naming that
		/// level is shown and navigation stops. Gated handlers play no button sound.
		/// </summary>
		void OnGacha(){
			int unlockLevel = unlockConfig.GetUnlockLevel (UnlockEntryType.GachaEntry);
			if (unlockLevel > user.maxLevelIndex) {
	            commonConfirmContext.descLabel = localizationService.GetText("unlock_popup_tips_gacha", unlockLevel);
	            commonConfirmContext.state = CommonConfirmUIState.STATE_TIP_ONLY;
	            commonConfirmContext.callback = delegate () { };
	            managedViewEvent.Dispatch("!ShowCommonView");
	            return;
			}
			managedViewEvent.Dispatch(_screenId+"!ShowGacha");
		}

	    /// <summary>
	    /// Gated on the event-gacha unlock level; once passed it dispatches "!ShowSendHeart".
	    /// </summary>
	    void OnEventGacha()
	    {
            int unlockLevel = unlockConfig.GetUnlockLevel(UnlockEntryType.EventGacha);
            if (unlockLevel > user.maxLevelIndex) {
                commonConfirmContext.descLabel = localizationService.GetText("unlock_popup_tips_eventgacha", unlockLevel);
                commonConfirmContext.state = CommonConfirmUIState.STATE_TIP_ONLY;
                commonConfirmContext.callback = delegate () { };
                managedViewEvent.Dispatch("!ShowCommonView");
                return;
            }
            managedViewEvent.Dispatch("!ShowSendHeart");
        }

		/// <summary>
		/// After the unlock gate, the event puzzle screen is chosen when the event world map is in
		/// the screen stack, and the main puzzle screen otherwise.
		/// </summary>
		void OnPuzzle(){
			int unlockLevel = unlockConfig.GetUnlockLevel (UnlockEntryType.PuzzleEntry);
			if (unlockLevel > user.maxLevelIndex) {
	            commonConfirmContext.descLabel = localizationService.GetText("unlock_popup_tips_puzzle", unlockLevel);
	            commonConfirmContext.state = CommonConfirmUIState.STATE_TIP_ONLY;
	            commonConfirmContext.callback = delegate () { };
	            managedViewEvent.Dispatch("!ShowCommonView");
	            return;
			}
			if(uiFlow.screenStack.Contains("EventWorldMap")){
				managedViewEvent.Dispatch("!ShowEventPuzzle");
				return;
			}
			managedViewEvent.Dispatch("!ShowPuzzle");
		}

		void OnFriend(){
			audioService.Play(AudioId.NeutralButton);
			managedViewEvent.Dispatch(_screenId+"!ShowRank");
		}

		/// <summary>
		/// Resets the event map index and restores the main map's star count and the event-map flag
		/// before refreshing badges and navigating.
		/// </summary>
		void OnEventOut(){
            EventWorldMapView.lastMapIndex = -1;
			audioService.Play(AudioId.NeutralButton);
            OnUpdateWorldMapStartLevel(user.currentMapStartLevel);
			ModelInstance.Instance.levelListService.isInEventMap = false;
			view.SetPuzzleNew(user.hasPuzzleNew, user.hasMainPuzzleNew, user.HasSharePuzzleAward(), user.puzzleNew.Count, user.puzzleNewMain.Count);
			managedViewEvent.Dispatch(_screenId+"!ShowChangeMap");
		}
		void OnEventShop(){
			audioService.Play(AudioId.NeutralButton);
			managedViewEvent.Dispatch(_screenId+"!ShowEventShop");
		}

		void OnOfficialRank(){
			audioService.Play(AudioId.NeutralButton);
			managedViewEvent.Dispatch("!ShowOfficialRank");
		}

		void OnActivityReward(){
			audioService.Play(AudioId.NeutralButton);
			managedViewEvent.Dispatch("!ShowActivityReward");
		}

		/// <summary>
		/// The badge is cleared and the event string saved before navigation, so the badge stays
		/// off until a segment appears that was not saved.
		/// </summary>
		void OnEventIn(){
            int unlockLevel = unlockConfig.GetUnlockLevel(UnlockEntryType.EventEntry);
            if (unlockLevel > user.maxLevelIndex)
            {
                commonConfirmContext.descLabel = localizationService.GetText("unlock_popup_tips_event", unlockLevel);
                commonConfirmContext.state = CommonConfirmUIState.STATE_TIP_ONLY;
                commonConfirmContext.callback = delegate () { };
                managedViewEvent.Dispatch("!ShowCommonView");
                return;
            }
            view.SetEventNewOpen(false);
            SaveOpenEventString();
            managedViewEvent.Dispatch(_screenId + "!ShowEventMapSelectScreen");
		}

		/// <summary>
		/// Opens the shop. If the sale marker was showing, it stamps the current local time, saves
		/// and hides the marker for the rest of the day.
		/// </summary>
		void OnClickDiamondPackagesShop(){
			int unlockLevel = unlockConfig.GetUnlockLevel(UnlockEntryType.DiamondPackagesShopEntry);
			if (unlockLevel > user.maxLevelIndex)
			{
				commonConfirmContext.descLabel = localizationService.GetText("unlock_popup_tips_event", unlockLevel);
				commonConfirmContext.state = CommonConfirmUIState.STATE_TIP_ONLY;
				commonConfirmContext.callback = delegate () { };
				managedViewEvent.Dispatch("!ShowCommonView");
				return;
			}
			ModelInstance.Instance.managedViewEvent.Dispatch("!ShowDiamondPackagesShop");
			if (ShouldShowDiamondShopSale()) {
				user.todayFirstOpenDiamondShopTime = System.DateTime.Now.ToBinary ();
				saveUser.Dispatch (false);
				view.SetDiamondPackagesShop (activity.isDiamondPackagesShopOpened, false);
			}
		}

		/// <summary>
		/// True unless the stored stamp falls on today's local date. A stamp of 0 decodes to year
		/// 1, so the sale shows.
		/// </summary>
		bool ShouldShowDiamondShopSale(){
			System.DateTime currentDate = System.DateTime.Now;
			return !( System.DateTime.FromBinary(user.todayFirstOpenDiamondShopTime).Date == currentDate.Date);
		}

		void OnSetting(){
			audioService.Play(AudioId.NeutralButton);
			managedViewEvent.Dispatch(_screenId+"!ShowSettings");
		}

		void OnMission(){
			audioService.Play(AudioId.NeutralButton);
			managedViewEvent.Dispatch(_screenId + "!ShowMission");
		}

		/// <summary>
		/// Only positive ids turn the tip on; this handler never turns it off.
		/// </summary>
		void OnGetNewAvatar(int newAvatarID){
			if (newAvatarID > 0)
			{
				view.SetAvatarTip(true);
			}
		}

		void ShowNewTip () {
		}

	    /// <summary>
	    /// Sets the tip when pending new-avatar ids exist but never clears it here.
	    /// </summary>
	    private void RefreshAvatar()
	    {
	        ICharacterInfo info = avatarList.GetCharacterByID(user.avatarData.currentFightAvatarID);
	        view.SetAvatar(info.id.ToString());
			if (uiState.avatarState.getNewAvatarID.Count > 0)
		    {
			    view.SetAvatarTip(true);
		    }

		}

		/// <summary>
		/// Ignores avatarID and always shows the current fight avatar, also switching the
		/// background to that avatar's theme.
		/// </summary>
		private void OnUpdateAvatarProfile(int avatarID)
		{	
			ICharacterInfo info = avatarList.GetCharacterByID(user.avatarData.currentFightAvatarID);
			view.SetAvatar(info.id.ToString());
			view.ChangeAvatarBg(info.themeID);
		}
	}
}
