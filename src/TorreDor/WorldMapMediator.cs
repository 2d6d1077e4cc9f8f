/*
 * Connects the world map view to the player's progress, settings and server calls, and decides
 * when a level starts by itself, when a popup appears and when the map may be dragged. WireUp
 * subscribes to view events, Facebook events and signals, and TearDown removes the same set.
 * RefreshView is the main entry each time the map is shown: it reads the one-shot unlock flags
 * through OnCheckLevelUnlock, redraws the map page, runs some server syncs once per mediator
 * instance, and turns finished activity rewards into local mails, saving the user once at the end.
 * Level starts go either directly through ClickHandleStartLevel or through AvatarReachedTarget and
 * DoHandleStartLevel, which can hold the start back for unlock events, rate-us, entry unlock or
 * avatar unlock screens. Server callbacks parse JSON replies and feed the login popup chain in
 * ShowPopupNotice and ShowNextLoginPopup.
 */
using strange.extensions.mediation.impl;
using strange.extensions.context.api;
using System;
using TorreDor;
using Pitaya.Services;
using UnityEngine;
using Alsanor.Foundation.Json;
using System.Collections.Generic;

using System.Text;
using Facebook.Unity;
using Alsanor.ThreadSafe;

namespace TorreDor
{
    /// <summary>
    /// The [Inject] properties below are filled by the strange injection binder; the rest of the
    /// state is private fields, split between per-visit values cleared in OnRemove and
    /// once-per-instance flags that are never reset.
    /// </summary>
    public class WorldMapMediator : ManagedMediator<IWorldMapView>
	{
        /// <summary>
        /// Level index to retry after the unlock animation, or -1 for none; copied from
        /// uiState.worldMap in OnCheckLevelUnlock, used by AvatarReachedTarget in place of the
        /// current level when it is 0 or more, and set back to -1 in OnRemove.
        /// </summary>
        private int _retryLevel = -1;
        /// <summary>
        /// Copied from uiState.worldMap in OnCheckLevelUnlock; DoHandleStartLevel starts the level
        /// only while this is true and clears it after one attempt that shows no popup.
        /// </summary>
        private bool _autostartNextLevel;
        /// <summary>
        /// Set from uiState.worldMap.unlockNewLevel; RefreshViewMap reads it to lock the UI,
        /// animate progress and play the move sound, then clears it, so each reported unlock
        /// animates once.
        /// </summary>
        private bool _animateUnlock;
        /// <summary>
        /// Keys of UIs that have turned map dragging off through ForceSetWorldMapDrag;
        /// SetWorldMapDrag enables dragging only while this is empty, and a key is never stored
        /// twice because Add is guarded by Contains.
        /// </summary>
        private List<string> selfManagedUI = new List<string>();
        /// <summary>
        /// Levels shown on one map page: a page starting at currentMapStartLevel 24 covers indices
        /// 24 to 35, which is the window RefreshViewMap and OnUnlockLevel test against.
        /// </summary>
        public const int LEVEL_NUM_PER_MAP = 12;

        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IUIState uiState { get; set; }

        [Inject]
        public UnlockEntrySignal unlockEntrySignal { get; set; }

        [Inject]
        public IFacebookService facebookService { get; set; }

        /// <summary>
        /// Dispatched after every write to levelList.currentLevelIndex in this class, before the
        /// "!StartLevel" or "!Avatar_Unlock" event that follows it.
        /// </summary>
        [Inject]
        public CurrentLevelIndexChangedSignal currentLevelIndexChanged { get; set; }
        
        [Inject]
        public IImageCachingService imageCachingService { get; set; }

        [Inject]
        public IBuyCurrencyEnvironment buyCurrencyEnvironment { get; set; }

        [Inject]
        public ISocial social { get; set; }

        [Inject]
        public ILevelUnlockList levelUnlockList { get; set; }

        [Inject]
        public IPitayaService pitaya { get; set; }

        [Inject]
        public CommonSignal commonSignal { get; set; }

        [Inject]
        public IThemeLevelList themeList { get; set; }

        [Inject]
        public IMiniCharDic miniCharDic { get; set; }

        [Inject]
        public SaveUserSignal saveUserdata { get; set; }

        [Inject]
        public IUnlockConfigList unlockConfig { get; set; }

        [Inject]
        public ICommonConfirm commonConfirmContext { get; set; }

        [Inject]
        public CommonTutorialSignal commonTutorialSignal { get; set; }

        [Inject]
        public ForceWorldMapDragSignal forceWorldMapDragSignal { get; set; }

        /// <summary>
        /// Rebroadcasts the map page start whenever the view reports a page change through
        /// UpdateLevelNum.
        /// </summary>
        [Inject]
        public UpdateWorldMapStartLevel updateWorldMapStartLevel { get; set; }

        [Inject]
        public ICharacterInfoList avatarDic { get; set; }

        [Inject]
        public TrackFunnelSignal trackFunnel { get; set; }

        [Inject]
        public UpdateMailSignal updateMail { get; set; }

        [Inject]
        public ICommandBucketService commandBucketService { get; set; }

        [Inject]
        public ExecuteGMCommandSignal executeGMCommandSignal { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public INoticeList noticeList { get; set; }

        [Inject]
        public StartAppSignal startAppSignal { get; set; }

        [Inject]
        public UpdateGachaDataSignal updateGachaData { get; set; }

        [Inject]
        public IConfigService configService { get; set; }

        [Inject]
        public IUnlockConfigList unlockConfigList { get; set; }

        [Inject]
        public UnlockLevelSignal unlockLevelSignal { get; set; }
        [Inject]
        public IActivityConfig activityConfig { get; set; }

        [Inject]
        public ILoginActivityConfigList loginActivityConfigList { get; set; }

        [Inject]
        public ICornerAnimList cornerAnimList { get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }

        [Inject]
        public JumpToLevelSignal jumpLevelSignal { get; set; }

        [Inject]
        public IPitayaService pitayaService { get; set; }

        [Inject]
        public ISkillDic skillDic { get; set; }

        [Inject]
        public ICustomLevelDic customLevelDic { get; set; }

        [Inject]
        public ICallBackActivityConfig callBackActivityConfig { get; set; }

        [Inject]
        public IMainLineRewardConfigList mainLineRewardConfigList { get; set; }

        [Inject]
        public ILoveRewardConfigList loveRewardConfigList { get; set; }

        [Inject]
        public WorldMapHideAvatarSignal worldMapHideAvatarSignal { get; set; }

	    [Inject]
	    public WorldMapHideFriendAvatarSignal worldMapHideFriendAvatarSignal { get; set; }
	    
        [Inject]
        public PayCheckMissionDoneSignal payCheckMissionDone { get; set; }

        [Inject]
        public IPayCheckActivityConfigList payCheckActivityConfigList { get; set; }

        [Inject]
        public ITotalCollectActivityConfigList totalCollectActivityConfigList { get; set; }

        [Inject]
        public IRewardDic rewardDic { get; set; }

        [Inject]
        public INewActivityConfigList newActivityConfigList { get; set; }

        [Inject]
        public IRewardHelper rewardHelper { get; set; }

        [Inject]
        public ISerialVictoryPiciConfigList serialVictoryPiciConfigList { get; set; }


        /// <summary>
        /// Every event and signal subscribed here has a matching removal in TearDown; adding a
        /// subscription needs its removal there too. The plain view assignments at the end are not
        /// undone.
        /// </summary>
        protected override void WireUp () {
			commandBucketService.onCheckNewCommands += this.ExecuteGMCommand;
			view.onLevelClicked += LevelClicked;
			view.onUnlockAnimationFinished += AvatarReachedTarget;
            view.onLevelLockClicked += LevelLockClicked;
            view.onRefreshMiniLevel += OnRefreshMiniLeve;
            view.onMiniLevelClick += OnMiniLevelClick;
            view.onRefreshCorner += OnRefreshCorner;
            view.onMiniLockClick += OnMiniLockClick;
            view.onGotMini += OnGotMini;
            view.onShowMiniLevelView += OnShowMiniLevel;
            view.onDelayAction += OnDelayAction;
            view.onApplicationQuit += OnApplicationQuit;
            view.onForceSetWorldMapDrag += ForceSetWorldMapDrag;
            view.onCornerAnimationStop += OnCornerAnimationStop;
            view.onReachLockLevel += View_onReachLockLevel;
            view.onUndoReachNextMap += OnUndoReachNextMap;
            // Login runs OnFacebookLogIn, which grants the first-login mail and then runs the same
            // state handler used for logout.
            facebookService.onLogin += OnFacebookLogIn;
            facebookService.onLogout += OnFacebookStateChange;
            // A basic data update both re-checks the login state and refetches friends for the
            // map.
            facebookService.basicDataService.onBasicDataUpdate += OnFacebookStateChange;
            facebookService.basicDataService.onBasicDataUpdate += RefreshFriendsOnMap;
            startAppSignal.AddListener(StartApp);
            commonSignal.AddListener(ResetLevelButton);
            unlockEntrySignal.AddListener(OnEntryUnlock);
            // These view fields are given once at wiring, not on each refresh.
            view.comingSoonText = localizationService.GetText("ui_worldmap_coming_soon");
            worldMapDragSignal.AddListener(SetWorldMapDrag);
            worldMapHideAvatarSignal.AddListener(SetMapAvatar);
            worldMapHideFriendAvatarSignal.AddListener(SetMapFriendAvatar);
            forceWorldMapDragSignal.AddListener(ForceSetWorldMapDrag);
            view.updateCurrentMapLevelNum += UpdateLevelNum;
            unlockLevelSignal.AddListener(OnUnlockLevel);
            view.audioService = audioService;
            view.activityConfig = activityConfig;
            view._cornerAnimList = cornerAnimList;
            jumpLevelSignal.AddListener(OnJumpLevel);
		}

		private void OnMapLoaded()
        {
        }

        /// <summary>
        /// Moves the displayed page to themeStartLv without changing progress: the page start is
        /// the given level, and the progress index is maxLevelIndex capped at settings.maxLevel -
        /// 1, so maxLevelIndex 150 with maxLevel 120 draws progress at 119.
        /// </summary>
        private void OnJumpLevel(int themeStartLv)
        {
            int index = user.maxLevelIndex <= settings.maxLevel - 1 ? user.maxLevelIndex : settings.maxLevel - 1;
            int localIndex = themeStartLv;
            // Stored so later RefreshViewMap calls keep showing this page.
            user.currentMapStartLevel = localIndex;
            view.UpdateLevelProgress(localIndex, index, user.levelStars.ToArray(), _animateUnlock, user.newLevelIndex, user.newLevelStars, user.max_lock_level);
            RefreshUserHead();
            RefreshMainLineReward();
            RefreshAvatarHeart();
        }

        /// <summary>
        /// Warns when the page after mapStartLevel would start at or beyond the last level: with
        /// maxLevel 120, a start of 108 gives 120 &gt;= 120 and shows the popup, while 96 gives 108
        /// and shows nothing.
        /// </summary>
        private void OnUndoReachNextMap(int mapStartLevel)
        {
            if (mapStartLevel + LEVEL_NUM_PER_MAP >= settings.maxLevel)
            {
                // commonConfirmContext is one shared object that the common view reads when
                // "!ShowCommonView" is dispatched, so all its fields are set before the dispatch.
                commonConfirmContext.Reset();
                commonConfirmContext.descLabel = localizationService.GetText("out_of_map");
                commonConfirmContext.titleLabel = "";
                commonConfirmContext.icon = "waitnewlevel";
                commonConfirmContext.state = 10;
                managedViewEvent.Dispatch("!ShowCommonView");
            }
        }

        
        /// <summary>
        /// Mirrors WireUp; each handler removed here was added there.
        /// </summary>
        protected override void TearDown () {
			commandBucketService.onCheckNewCommands -= this.ExecuteGMCommand;
			view.onLevelClicked -= LevelClicked;
            view.onLevelLockClicked -= LevelLockClicked;
            view.onUnlockAnimationFinished -= AvatarReachedTarget;
            view.onRefreshMiniLevel -= OnRefreshMiniLeve;
            view.onRefreshCorner -= OnRefreshCorner;
            view.onMiniLevelClick -= OnMiniLevelClick;
            view.onMiniLockClick -= OnMiniLockClick;
            view.onGotMini -= OnGotMini;
            view.onShowMiniLevelView -= OnShowMiniLevel;
            view.onDelayAction -= OnDelayAction;
            view.onApplicationQuit -= OnApplicationQuit;
            view.onForceSetWorldMapDrag -= ForceSetWorldMapDrag;
            view.onCornerAnimationStop -= OnCornerAnimationStop;
            view.onReachLockLevel -= View_onReachLockLevel;
            view.onUndoReachNextMap -= OnUndoReachNextMap;
            facebookService.onLogin -= OnFacebookLogIn;
            facebookService.onLogout -= OnFacebookStateChange;
            facebookService.basicDataService.onBasicDataUpdate -= OnFacebookStateChange;
            facebookService.basicDataService.onBasicDataUpdate -= RefreshFriendsOnMap;
            startAppSignal.RemoveListener(StartApp);
            unlockEntrySignal.RemoveListener(OnEntryUnlock);
            commonSignal.RemoveListener(ResetLevelButton);
            worldMapDragSignal.RemoveListener(SetWorldMapDrag);
            worldMapHideAvatarSignal.RemoveListener(SetMapAvatar);
            worldMapHideFriendAvatarSignal.RemoveListener(SetMapFriendAvatar);
            forceWorldMapDragSignal.RemoveListener(ForceSetWorldMapDrag);
            view.updateCurrentMapLevelNum -= UpdateLevelNum;
            unlockLevelSignal.RemoveListener(OnUnlockLevel);
            jumpLevelSignal.RemoveListener(OnJumpLevel);
        }
        


        /// <summary>
        /// Hides the current view's GameObject and then dispatches worldMapDragSignal, which this
        /// mediator handles with SetWorldMapDrag, so dragging is recomputed for the new screen
        /// stack.
        /// </summary>
        protected override void OnHide()
        {
            ((WireableView)_managedView.currentView).gameObject.SetActive(false);
            worldMapDragSignal.Dispatch();
        }


        /// <summary>
        /// The quit prompt appears only when the screen stack is exactly the world map with its two
        /// HUDs and finger gestures are on; with any other screen on top, or while gestures are
        /// off, the escape does nothing here.
        /// </summary>
        protected override void OnEsc()
        {
            if (uiFlow.screenStack.Equals("WorldMap|BottomAppHUD|AppHUD")
                && view.GetFingerGesture())
            {
                commonConfirmContext.btnLabel = localizationService.GetText("code_yes");
                commonConfirmContext.cancleBtnLabel = localizationService.GetText("code_no");
                commonConfirmContext.descLabel = localizationService.GetText("quit_game_confirm");
                commonConfirmContext.titleLabel = "";
                // The game quits only from the confirm callback, never on the escape itself.
                commonConfirmContext.callback = (() =>
                {
                    Application.Quit();
                });
                commonConfirmContext.state = 0;
                managedViewEvent.Dispatch("!ShowCommonView");
            }
        }

        /// <summary>
        /// Turns the view's quit request into the escape signal, so it follows the same path as the
        /// back key; it is dropped while NGUITools reports loading.
        /// </summary>
        private void OnApplicationQuit()
        {
            if (!NGUITools.IsLoading)
            {
                escSignal.Dispatch();
            }
        }

        /// <summary>
        /// Bridges the command bucket's new-command callback to the signal that runs the commands.
        /// </summary>
        private void ExecuteGMCommand()
        {
            executeGMCommandSignal.Dispatch();
        }

        /// <summary>
        /// Has two branches: while a loading screen exists it only finishes the loading and draws
        /// the map; otherwise it runs the full refresh. The heart, official rank, pay-check,
        /// total-collect, activity-reward and serial-victory blocks after the if/else run in both
        /// branches, and all their changes are saved by one dispatch at the end.
        /// </summary>
        public override void RefreshView()
        {

            // Collects whether any block below changed user data, so the user is saved at most
            // once per refresh.
            bool needSaveUser = false;
            Log.Info("~~~~~~~~refresh world map");
            view.maxLevelNum = settings.maxLevel;

            // The loading bar is forced to full and the map is hidden; half a second later the
            // loading screen closes and the home screen is shown, while the map is drawn
            // underneath right away.
            if (LoadingHandler.CurrentInstance != null)
            {
                LoadingProgress.Instance.SetMaxProgress(1);
                LoadingProgress.Instance.SetProgress(1);
                view.HideWhenLoading();
                Loom.QueueOnMainThread(() =>
                {
                    LoadingHandler.CurrentInstance.HideLoading();
                    managedViewEvent.Dispatch("!ShowHome");
                }, 0.5f);
                RefreshViewMap();
            }
            else
            {
                // The activity config is updated from the server array first, because the skill
                // and custom level dictionaries below read activities 7 and 6 from it.
                activityConfig.Update(pitaya.activityArray);
                pitaya.SyncActivityConfig();
                skillDic.UpdateActivityConfig(activityConfig.GetActivity(7));
                customLevelDic.UpdateActivityConfig(activityConfig.GetActivity(6));

                //限制帧率
                Application.targetFrameRate = 60;

                view.ShowAfterLoading();
                // The level editor only passes through the map (Play, back to the editor): no first level starts by itself.
                if (user.maxLevelIndex == 0 && !EditorLoader.isActive)
                {
                    if (NGUIMask.CurrentInstance != null)
                    {
                        NGUIMask.CurrentInstance.LockUI(1.5f);
                    }
                    Loom.QueueOnMainThread(() =>
                    {
                        levelList.currentLevelIndex = 0;
                        currentLevelIndexChanged.Dispatch();
                        managedViewEvent.Dispatch("!StartLevel");
                    }, 1.5f);
                }
                else
                {
                    // Players past level 0 only get the story music faded out.
                    audioService.FadeOut(MusicStreamId.Story);
                }

                // Crossfades to map music from the first of the game, Christmas game and Christmas
                // map streams that is playing, and from the story stream when none is.
                if (audioService.IsPlay(MusicStreamId.Game))
                {
                    audioService.Crossfade(MusicStreamId.Game, MusicStreamId.WorldMap, false);
                }
                else if (audioService.IsPlay(MusicStreamId.Chrismas_Game))
                {
                    audioService.Crossfade(MusicStreamId.Chrismas_Game, MusicStreamId.WorldMap, false);
                }
                else if (audioService.IsPlay(MusicStreamId.Chrismas_WorldMap))
                {
                    audioService.Crossfade(MusicStreamId.Chrismas_WorldMap, MusicStreamId.WorldMap, false);
                }
                else
                {
                    audioService.Crossfade(MusicStreamId.Story, MusicStreamId.WorldMap, false);
                }

                // Must run before RefreshViewMap, which reads _animateUnlock set here, and before
                // any DoHandleStartLevel call, which relies on _checkUnlock being set.
                OnCheckLevelUnlock();

                commandBucketService.GetGMCommand();
                SetWorldMapDrag();
                RefreshViewMap();
                // The lambda captures the signal in a local, so it dispatches on that signal
                // object whenever the purchase flow completes.
                var tmp = managedViewEvent;
                // Replaced on every full refresh; after a currency purchase finishes the world map
                // is shown again.
                buyCurrencyEnvironment.completeHandler = ((result) => 
                {
                    tmp.Dispatch("!ShowWorldMap");
                });
                // Player data is synced once per mediator instance; the flag is not cleared in
                // OnRemove. With levelStars [3, 2, 1] the call reports level 3 with 1 star and the
                // last entry of levelScores.
                if (!syncUserData)
                {
                    syncUserData = true;
                    if (user.levelStars.Count > 0)
                    {
                        syncUserStars(user.levelStars.Count, user.levelStars[user.levelStars.Count - 1], user.levelScores[user.levelScores.Count - 1]);
                    }
                    else
                    {
                        syncUserStars(0, 0, 0);
                    }
                }
                // Runs before syncCheckInData below, so CheckCallBackOldPlayer reads the login
                // time stored on the previous visit before syncCheckInData writes the new one.
                if (!_hasCheckedCallBackOldPlayer)
                {
                    _hasCheckedCallBackOldPlayer = true;
                    CheckCallBackOldPlayer();
                    
                }
                // Check-in, event check-in and continuous login queries run once per instance;
                // their replies arrive in CheckInDataParse, EventCheckInDataParse and
                // CheckAllCallBack.
                if (!isSyncCheckIn)
                {
                    isSyncCheckIn = true;
                    syncCheckInData();
                    syncEventCheckinData();
                    syncCheckAllData();
                    // needSaveUser is still false at this point, so this assignment carries only
                    // the newbie result.
                    needSaveUser = syncNewBieActivity();
                }

                // Recomputed on each full refresh so DoHandleStartLevel can route to the avatar
                // unlock screen.
                UpdateLevelOpenAvatar();
                ShowFriendsOnMap();

                view.Refresh();

            }


            // Runs once per instance and then once per day: dates are fixed-width "yyyyMMdd"
            // strings, so a string comparison greater than zero means today is later than the
            // stored day.
            if (activityConfig.sendHeartActivity && !isGetavatarHeart)
            {
                isGetavatarHeart = true;
                string oneday = ModelInstance.Instance.pitayaService.nowDate.ToString("yyyyMMdd");
                if (string.Compare(oneday, user.sendAvatarLogin) > 0)
                {
                    user.AddLocalMail(settings.sendAvatarLoginMail);
                    user.sendAvatarLogin = oneday;

                    int goodlevel = 0;
                    // From level 60 on, the list is rebuilt with the next four levels counted from
                    // one. maxLevelIndex 100 gives 101 to 104; maxLevelIndex 958 gives 959, 960,
                    // then 960 + 1 > 960 moves goodlevel to 10000 and adds 10001, and the last
                    // step adds 10002.
                    if (user.maxLevelIndex >= 60)
                    {
                        user.listSendAvatarNewLevel.Clear();
                        for (int i = 0; i < 4; i++)
                        {
                            goodlevel = user.maxLevelIndex + i;
                            if (goodlevel + 1 > 960 && goodlevel + 1 < 10000)
                            {
                                goodlevel += 9040;
                            }
                            user.listSendAvatarNewLevel.Add(goodlevel + 1);
                        }
                    }

                    var eventValue = new Dictionary<string, string>();
                    eventValue["type"] = "send_avatar_login";
                    eventValue["amount"] = 1.ToString();
                    pitaya.pushLog(eventValue);

                    needSaveUser = true;
                }
            }

            // officialRankReward has the form "mails&day", where mails is a comma list of mail ids
            // and day a "yyyyMMdd" string. It is paid when today is past that day, or is that day
            // and the hour has reached the activity's over_time hour; the claim is recorded under
            // the over_time date so it is paid once.
            if (!string.IsNullOrEmpty(user.officialRankReward) && !user.HaveGetOfficialRankReward(user.GetCurrentOfficialRankActivity().over_time.Date.ToString("yyyyMMdd")))
            {
                string[] rewardParts = user.officialRankReward.Split('&');
                string oneday = ModelInstance.Instance.pitayaService.nowDate.ToString("yyyyMMdd");
                if (oneday.CompareTo(rewardParts[1]) > 0 || ( oneday.CompareTo(rewardParts[1]) == 0 && ModelInstance.Instance.pitayaService.nowDate.Hour >= user.GetCurrentOfficialRankActivity().over_time.Hour))
                {
                    // Empty ids from the split, such as from a trailing comma, are skipped.
                    if (!string.IsNullOrEmpty(rewardParts[0]))
                    {
                        string[] mailIds = rewardParts[0].Split(',');
                        foreach (string mail in mailIds)
                        {
                            if (!string.IsNullOrEmpty(mail))
                            {
                                user.AddLocalMail(mail);
                            }
                        }
                    }
                    user.RemoveOfficialRewardReady();
                    user.GetOfficialRankReward(user.GetCurrentOfficialRankActivity().over_time.Date.ToString("yyyyMMdd"));
                    
                    Log.Info("~~~~~~~~get official rank reward");
                    needSaveUser = true;
                }
            }

            // Pay-check items whose reward time is over get their mails and are set to state 2.
            List<PayCheckItemConfig> payCheckOverTimeList = user.payCheckMissionData.GetRewardOverTimeList(payCheckActivityConfigList.GetAwardItemOverTime());
            if (payCheckOverTimeList.Count>0)
            {
                foreach (var itemConfig in payCheckOverTimeList)
                {
                    foreach (var mail in itemConfig.mailIds)
                    {
                        user.AddLocalMail(mail);
                    }
                    user.payCheckMissionData.SetMissionState(itemConfig.id, 2);
                }
                needSaveUser = true;
                Log.Info("~~~~~~~~add local mail paycheck activity");
            }
            // Same handling as the pay-check block, with one mail per item.
            List<TotalCollectItemConfig> totalCollectOverTimeList = user.totalCollectMissionData.GetRewardOverTimeList(totalCollectActivityConfigList.GetAwardItemOverTime());
            if (totalCollectOverTimeList.Count > 0)
            {
                foreach (var itemConfig in totalCollectOverTimeList)
                {
                    user.AddLocalMail(itemConfig.mailId);
                    user.totalCollectMissionData.SetMissionState(itemConfig.id, 2);
                }
                needSaveUser = true;
                Log.Info("~~~~~~~~add local mail total collect activity");
            }

            // Two passes over the same ready missions: the first mails non-serial missions that
            // are not in the event map list, the second handles serial missions of type 2.
            // startLevelId - 1 turns the configured level into the 0-based index used by levels
            // elsewhere.
            List<int> readyRewardMissionIds = user.activityRewardMissionData.GetReadyToRewardMissionIds();
            if (readyRewardMissionIds.Count > 0)
            {

                foreach (var missionid in readyRewardMissionIds)
                {
                    NewActivityItemConfig itemConfig = newActivityConfigList.GetItemConfigByMissionId(missionid);
                    if (!LevelType.IsSerialLevel(itemConfig.startLevelId - 1) && !activityConfig.eventMapIdList.Contains(itemConfig.activityId))
                    {
                        user.AddLocalMail(itemConfig.mailId);
                        user.activityRewardMissionData.SetMissionState(missionid, 2);
                        Debug.Log("~~~~~worldmapmediator 活动已结束的");
                        Debug.Log("~~~~~~~~~add activity reward : activity id = " + itemConfig.activityId + " mission id = " + itemConfig.id );
                        needSaveUser = true;
                    }
                }
                foreach (var missionid in readyRewardMissionIds)
                {
                    NewActivityItemConfig itemConfig = newActivityConfigList.GetItemConfigByMissionId(missionid);
                    
                    List<string> records = null;
                    // Level ranges run from startLevelId - 1 to endLevelId - 1: start 5 and end 7
                    // give levels 4, 5 and 6.
                    if (itemConfig.type == 2 && LevelType.IsSerialLevel(itemConfig.startLevelId - 1))
                    {
                        // A mission with time 0 pays only if the activity has no done records yet,
                        // or none of its records starts with this mission's id or its previous
                        // mission's id.
                        if (itemConfig.time == 0)
                        {
                            if (!user.activityRewardMissionData.serialDoneData.TryGetValue(itemConfig.activityId, out records)
                                || !HasEarnedFirstDay(records, itemConfig.id, itemConfig.preMissionId))
                            {
                                List<int> levels = new List<int>();
                                for (int i = itemConfig.startLevelId - 1; i < itemConfig.endLevelId; i++)
                                {
                                    levels.Add(i);
                                }
                                // Any nonzero state from the serial level data counts as done and
                                // pays the mission.
                                if (uiState.serialLevel.GetSerialLevelState(levels) != 0)
                                {
                                    user.AddLocalMail(itemConfig.mailId);
                                    user.activityRewardMissionData.SetMissionState(missionid, 2);
                                    Debug.Log("~~~~~worlamapmediator 连续挑战");
                                    // The recorded date comes from GetLastFinishSerialDate, the
                                    // latest day the range's third level was completed.
                                    user.activityRewardMissionData.SetSerialDoneData(itemConfig.activityId, itemConfig.id, GetLastFinishSerialDate(levels));
                                    Debug.Log("~~~~~~~~~ add activity serial first reward : activity id = " + itemConfig.activityId + " mission id = " + itemConfig.id);
                                    needSaveUser = true;
                                }
                            }
                        }
                        else
                        {
                            List<int> levels = new List<int>();
                            for (int i = itemConfig.startLevelId - 1; i < itemConfig.endLevelId; i++)
                            {
                                levels.Add(i);
                            }
                            if (uiState.serialLevel.GetSerialLevelState(levels) != 0)
                            {
                                user.AddLocalMail(itemConfig.mailId);
                                user.activityRewardMissionData.SetMissionState(missionid, 2);
                                Debug.Log("~~~~~world map mediator 连续挑战 次日");
                                user.activityRewardMissionData.SetSerialDoneData(itemConfig.activityId, itemConfig.id, GetLastFinishSerialDate(levels));
                                Debug.Log("~~~~~~~~~ add activity serial reward : activity id = " + itemConfig.activityId + " mission id = " + itemConfig.id );
                                needSaveUser = true;
                            }
                        }
                    }
                }
            }

            //更新连续轮数
            if(activityConfig.serialVectory){
                int control = activityConfig.serialVectoryControlId;
                if(control > user.serialVectoryPici){
                    user.serialVectoryPici = control;
                    user.serialVectoryCount = 0;
                    needSaveUser = true;
                }
            }

            // Runs after the heart block may have rebuilt listSendAvatarNewLevel, so the bubbles
            // include those levels.
            RefreshAvatarHeart();

            if (needSaveUser)
            {
                saveUser.Dispatch(false);
            }
        }

        /// <summary>
        /// Scans the date-keyed serial state for the latest key whose entry marks levels[2] as
        /// done. Keys are compared as strings, so any nonempty key beats the starting "". With no
        /// match it uses yesterday's local date as "yyyy-MM-dd". The result begins with "_", the
        /// separator HasEarnedFirstDay looks for after a mission id.
        /// </summary>
        private string GetLastFinishSerialDate(List<int> levels)
        {
            string date = "";
            foreach (var mydata in uiState.serialLevel.serialLevelState)
            {
                if (mydata.Value.ContainsKey(levels[2]) && mydata.Value[levels[2]] && date.CompareTo(mydata.Key)<0)
                {
                    date = mydata.Key;
                }
            }
            if (string.IsNullOrEmpty(date))
            {
                DateTime nowDate = DateTime.Now;
                nowDate = nowDate.AddDays(-1);
                date = nowDate.ToString("yyyy-MM-dd");
            }
            return "_"+date;
        }

        /// <summary>
        /// Checks the prefix with its underscore, so mission 1 matches "1_..." but not "12_...".
        /// Returns true on the first record that starts with either the mission id or the previous
        /// mission id.
        /// </summary>
        private bool HasEarnedFirstDay(List<string> record,int missionid,int preid)
        {
            bool hasEarned = false;
            foreach (var date in record)
            {
                if (date.StartsWith(missionid + "_") || date.StartsWith(preid + "_"))
                {
                    hasEarned = true;
                    break;
                }
            }
            return hasEarned;
        }

        private bool HasEarnedAuto(List<string> record, int missionid)
        {
            bool hasEarned = false;
            List<string> dates = new List<string>();
            foreach (var date in record)
            {
                if (date.StartsWith(missionid + "_"))
                {
                    dates.Add(date.Substring(date.IndexOf('_')+1));
                }
            }
            if(dates.Count == 0)
            {
                return false;
            }
            foreach (var date in dates)
            {
                if (date.CompareTo(System.DateTime.Now.ToString("yyyy-MM-dd"))>=0)
                {
                    hasEarned = true;
                    break;
                }
            }
            return hasEarned;
        }

        /// <summary>
        /// AddAvatarByID's result replaces any earlier id; a value above 0 makes the next
        /// DoHandleStartLevel with a new level go to the avatar unlock screen.
        /// </summary>
        private void UpdateLevelOpenAvatar()
        {
            newUnlockAvatarID = 0;
            List<int> ids = avatarDic.GetOpenAvatarIDByLevel(user.maxLevelIndex);
            newUnlockAvatarID = user.avatarData.AddAvatarByID(ids);
        }

        /// <summary>
        /// Clears the per-visit state; once-per-instance flags such as syncUserData and
        /// isSyncCheckIn keep their values.
        /// </summary>
        public override void OnRemove()
        {
            selfManagedUI.Clear();
            _autostartNextLevel = false;
            _checkUnlock = false;
            _retryLevel = -1;
            base.OnRemove();
        }

		/// <summary>
		/// Chooses which level the page is centred on. Progress is capped at settings.maxLevel - 1.
		/// With no stored page start the map follows progress; with a page start of 24 and progress
		/// 30 (within 24 to 35) it shows 30, while progress 40 keeps the page at 24.
		/// </summary>
		private void RefreshViewMap()
		{
            if (_animateUnlock)
            {
                NGUIMask.CurrentInstance.LockUI(2.5f);
            }
            int index = user.maxLevelIndex <= settings.maxLevel - 1 ? user.maxLevelIndex : settings.maxLevel - 1;
            int localIndex = 0;
            if (user.currentMapStartLevel <= 0)
            {
                localIndex = index;
            }
            else
            {
                if (index <= user.currentMapStartLevel + LEVEL_NUM_PER_MAP - 1)
                {
                    localIndex = index;
                }
                else
                {
                    localIndex = user.currentMapStartLevel;
                }
            }
            // When the level has a corner animation that pins the map and a new level was just
            // reached, progress is drawn one level back, with no unlock animation and no new
            // stars.
            if (IsPinMapAfterCornerAnim(localIndex) && user.newLevelIndex > 0)
            {
                view.UpdateLevelProgress(localIndex - 1, localIndex - 1, user.levelStars.ToArray(), false, 0, 0, user.max_lock_level);
            }
            else
            {
                view.UpdateLevelProgress(localIndex, index, user.levelStars.ToArray(), _animateUnlock, user.newLevelIndex, user.newLevelStars, user.max_lock_level);
            }
            RefreshUserHead();
            RefreshMainLineReward();
            RefreshAvatarHeart();
            if (_animateUnlock)
            {
                audioService.Play(AudioId.MoveNextStage, true);
            }
            // Cleared here so a later refresh without a new unlock doesn't animate again.
            _animateUnlock = false;
            // The star sound plays 0.8 seconds later; newLevelStars is cleared by OnDelayAction.
            if (user.newLevelStars > 0)
            {
                Loom.QueueOnMainThread(() => { audioService.Play(AudioId.MapStarGet, true); }, 0.8f);
            }
        }
        /// <summary>
        /// The view reports the first level of the page now on screen; it is stored on the user and
        /// rebroadcast.
        /// </summary>
        private void UpdateLevelNum(int startLevel)
        {
            user.currentMapStartLevel = startLevel;
            updateWorldMapStartLevel.Dispatch(user.currentMapStartLevel);
        }

		private void LevelClicked (int index)
		{
            audioService.Play(AudioId.NeutralButton, true);
            ClickHandleStartLevel(index);
		}

        private void LevelLockClicked(int index)
        {
            audioService.Play(AudioId.NeutralButton, true);
            ClickHandleLockLevel(index);
        }

        /// <summary>
        /// Starts a level if it is unlocked, if it is index 10000, or on CI builds; returns whether
        /// it started. Used by clicks and lock flows, and skips the popup checks of
        /// DoHandleStartLevel.
        /// </summary>
        private bool ClickHandleStartLevel(int index)
        {
            bool toStart = false;
            if (index <= user.maxLevelIndex || index == 10000 || BuildEnvironmentService.type == BuildEnvironmentTypeId.CI)
            {
                levelList.currentLevelIndex = index;
                currentLevelIndexChanged.Dispatch();
                managedViewEvent.Dispatch("!StartLevel");
                toStart = true;
            }
            return toStart;
        }

		/// <summary>
		/// Levels that have a corner animation don't start from here; OnEntryUnlock calls
		/// DoHandleStartLevel directly for that case.
		/// </summary>
		private void HandleStartLevel(int index)
		{
            if (HasCornerAnim(index))
            {
                return;
            }
            DoHandleStartLevel(index);
            
        }

        private bool HasCornerAnim(int index)
        {
            if(cornerAnimList.GetCornerAnimByLevel(index) != null)
            {
                return true;
            }
            return false;
        }

        private bool IsPinMapAfterCornerAnim(int index)
        {
            ICornerAnim cornerAnim = (cornerAnimList.GetCornerAnimByLevel(index));
            if (cornerAnim != null && cornerAnim.pinMap)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The checks run in a fixed order, and only the last path clears newLevelIndex. An
        /// unexecuted unlock event or a pending lock-level popup returns early and leaves
        /// newLevelIndex set, so the next call runs the checks again; CheckUnlockEvent marks its
        /// event executed, so it passes on that second call.
        /// </summary>
        private bool DoHandleStartLevel(int index)
        {
            bool toStart = false;
            // Staging builds may also start any level up to settings.maxLevel - 1.
            bool requestStart = index <= user.maxLevelIndex || BuildEnvironmentService.type == BuildEnvironmentTypeId.CI ||
                    (BuildEnvironmentService.type == BuildEnvironmentTypeId.Staging && index <= settings.maxLevel - 1);
            int userMaxLevel = user.maxLevelIndex;
            if (user.newLevelIndex > 0 && CheckUnlockEvent(userMaxLevel))
            {
                return toStart;
            }
            // A lock-level popup raised by View_onReachLockLevel swallows one start attempt and is
            // then cleared.
            if (user.newLevelIndex > 0 && map_unlock_level > 0)
            {
                map_unlock_level = 0;
                return false;
            }
            if (newUnlockAvatarID > 0 && user.newLevelIndex > 0)
            {
                if (requestStart)
                {
                    levelList.currentLevelIndex = index;
                    newUnlockAvatarID = 0;
                    currentLevelIndexChanged.Dispatch();
                    managedViewEvent.Dispatch("!Avatar_Unlock");
                }
            }
            else
            {
                // Short-circuit order matters: if ShowRateUs shows its popup, ShowEntryUnlock is
                // not called; otherwise ShowEntryUnlock consumes _checkUnlock. So a refresh shows
                // at most one of the two, and the auto-start happens only when neither did,
                // leaving _autostartNextLevel set otherwise.
                if (!ShowRateUs(userMaxLevel) && !ShowEntryUnlock(userMaxLevel) && _autostartNextLevel)
                {
                    if (requestStart)
                    {
                        levelList.currentLevelIndex = index;
                        currentLevelIndexChanged.Dispatch();
                        managedViewEvent.Dispatch("!StartLevel");
                        toStart = true;
                    }
                    _autostartNextLevel = false;
                }
            }
            // Cleared even when no level started, so the new-level checks above run for one call
            // only.
            user.newLevelIndex = 0;
            
            return toStart;
        }

        /// <summary>
        /// The level is capped at maxLevelIndex, which is itself capped at settings.maxLevel - 1.
        /// For a pinned corner level the progress is redrawn first and the start handling waits 0.8
        /// seconds; otherwise it runs at once.
        /// </summary>
        private void OnEntryUnlock()
        {
            int index = levelList.currentLevelIndex;
            int maxLevelIndex = user.maxLevelIndex <= settings.maxLevel - 1 ? user.maxLevelIndex : settings.maxLevel - 1;
            index = index <= maxLevelIndex ? index : maxLevelIndex;
            if (IsPinMapAfterCornerAnim(index))
            {
                view.UpdateLevelProgress(index, maxLevelIndex, user.levelStars.ToArray(), _animateUnlock, user.newLevelIndex, user.newLevelStars, user.max_lock_level);
                RefreshAvatarHeart();
                Loom.QueueOnMainThread(() =>
                {
                    DoHandleStartLevel(index);
                }, 0.8f);
            }
            else
            {
                DoHandleStartLevel(index);
            }

        }

		/// <summary>
		/// Shows only once per refresh, and only when the player's top level equals
		/// showRateUsAfterLevel exactly. The callback adds the survey mail before opening the
		/// rating URL.
		/// </summary>
		private bool ShowRateUs(int index)
		{
			if (!_checkUnlock || settings.showRateUsAfterLevel != index) {
				return false;
			}
			_checkUnlock = false;
            commonConfirmContext.descLabel = localizationService.GetText("common_tips_survey_invite");
            commonConfirmContext.icon = "rate_us";
            commonConfirmContext.state = 7;
            commonConfirmContext.callback = (() => {
                user.AddLocalMail("survey_award");
                Application.OpenURL(settings.rateUsURL);
            });

            managedViewEvent.Dispatch("!ShowCommonView");
            return true;
		}

        /// <summary>
        /// Returns true only for "welcome" and "login_tip", which holds back the level start;
        /// "login_tip" does nothing else. Any config with a nonempty name, known or not, is marked
        /// executed, so it fires once; an empty name leaves it unmarked.
        /// </summary>
        private bool CheckUnlockEvent(int index)
        {
            var unlockEvent = unlockConfig.GetUnlockConfig(index);
            if (unlockEvent == null || unlockEvent.executed)
            {
                return false;
            }
            string eventName = unlockEvent.eventName;
            if (string.IsNullOrEmpty(eventName))
            {
                return false;
            }
            bool result = true;
            switch (eventName)
            {
                case "welcome":
                    managedViewEvent.Dispatch("!ShowCornerTreasure");
                    break;
                case "login_tip":
                    
                    break;
                default:
                    result = false;
                    break;
            }
            unlockEvent.executed = true;
            return result;
        }


        /// <summary>
        /// Consumes _checkUnlock even when no config exists for the level. A config with no
        /// description starts only its tutorial; otherwise the popup shows and the tutorial starts
        /// from its callback. Each config is shown once because executed is set first.
        /// </summary>
        private bool ShowEntryUnlock (int index)
		{
			if (!_checkUnlock) {
				return false;
			}
			_checkUnlock = false;
			IUnlockConfig unlock = unlockConfig.GetUnlockConfig(index);
			if (unlock == null || unlock.executed) {
				return false;
			}
			unlock.executed = true;
			if (unlock.desc == "") {
				if (unlock.tutorialName != "")
                {
                    commonTutorialSignal.Dispatch(unlock.tutorialName);
					return true;
				}
				return false;
			}
			commonConfirmContext.descLabel = localizationService.GetText(unlock.desc);
			commonConfirmContext.icon = unlock.pic;
			commonConfirmContext.num = 0;
            commonConfirmContext.state = 3;
            commonConfirmContext.callback = (() => {
				if (unlock.tutorialName != "")
                {
					commonTutorialSignal.Dispatch(unlock.tutorialName);
				}
			});
            managedViewEvent.Dispatch("!ShowCommonView");

            if (unlock.id == 2) {
                trackFunnel.Dispatch(1251, "mission unlocked");
            }
            return true;
        }

        /// <summary>
        /// max_lock_level only rises: 40 against a stored 36 becomes 40, while 30 keeps 36. The map
        /// then animates with gestures off, and 1.4 seconds later gestures return and level - 1,
        /// the 0-based index, is started.
        /// </summary>
        private void OnUnlockLevel(int level)
        {
            int maxLockLevel = user.max_lock_level;
            user.max_lock_level = level > maxLockLevel? level : maxLockLevel;
            saveUserdata.Dispatch(true);

            NGUIMask.CurrentInstance.LockUI(1.3f);
            int index = user.maxLevelIndex <= settings.maxLevel - 1 ? user.maxLevelIndex : settings.maxLevel - 1;
            int localIndex = 0;
            if (user.currentMapStartLevel <= 0)
            {
                localIndex = index;
            }
            else
            {
                if (index <= user.currentMapStartLevel + LEVEL_NUM_PER_MAP - 1)
                {
                    localIndex = index;
                }
                else
                {
                    localIndex = user.currentMapStartLevel;
                }
            }
            view.UpdateLevelProgress(localIndex, index, user.levelStars.ToArray(), true, 0, user.newLevelStars, user.max_lock_level);
            view.SetFingerGesture(false);


            Loom.QueueOnMainThread(() => {
                view.SetFingerGesture(true);
                ClickHandleStartLevel(level - 1);
            }, 1.4f);
        }

        /// <summary>
        /// index counts from one, so the level started is index - 1. If progress already reaches
        /// it, it starts and max_lock_level is raised to it. If it was unlocked before, it starts
        /// too. If progress is exactly one short the unlock popup opens: index 36 with
        /// maxLevelIndex 35 opens it, 34 does nothing. Always returns true.
        /// </summary>
        private bool ClickHandleLockLevel(int index)
        {
            if (user.maxLevelIndex >= index)
            {
                map_unlock_level = 0;
                ClickHandleStartLevel(index - 1);
                if(index > user.max_lock_level)
                {
                    user.max_lock_level = index;
                }
            }
            else
            {
                if (user.max_lock_level >= index)
                {
                    map_unlock_level = 0;
                    ClickHandleStartLevel(index - 1);
                    return true;
                }
                if (user.maxLevelIndex >= index-1)
                {
                    uiState.unlockLevel.currentUnlockLevel = index;
                    managedViewEvent.Dispatch("!ShowLevelUnlock");
                }
            }
            
            return true;
        }

        
        /// <summary>
        /// Unless the unlock state is 2, the level is remembered in map_unlock_level, which makes
        /// the next DoHandleStartLevel after a new level return without starting.
        /// </summary>
        private void View_onReachLockLevel(int index)
        {
            if (uiState.unlockLevel.state != 2)
            {
                map_unlock_level = index;
                uiState.unlockLevel.currentUnlockLevel = index;
                managedViewEvent.Dispatch("!ShowLevelUnlock");
            }
        }

        /// <summary>
        /// Copies the one-shot flags left by the previous screen and resets them in uiState, so
        /// each is acted on by a single refresh; _checkUnlock allows one rate-us or entry unlock
        /// check.
        /// </summary>
        private void OnCheckLevelUnlock()
        {
            _animateUnlock = uiState.worldMap.unlockNewLevel;
            _autostartNextLevel = uiState.worldMap.autoStartNextLevel;
            _retryLevel = uiState.worldMap.retryLevel;
            uiState.worldMap.Reset();
            _checkUnlock = true;
        }

        /// <summary>
        /// Handles only the "ChangeHead" key; other keys on the shared signal are ignored.
        /// </summary>
        private void ResetLevelButton(string key, object value)
        {
            if (key == "ChangeHead")
            {
                view.SetUserPicture(null, user.head);
            }
        }

        /// <summary>
        /// Gestures come back when the avatar arrives, but a level starts only if this screen is
        /// still visible, and a pending retry level takes precedence over the current level.
        /// </summary>
        private void AvatarReachedTarget()
        {
            view.SetFingerGesture(true);
            if (uiFlow.GetViewState(_screenId) == UIFlow.ViewState.Visible)
            {
                if (_retryLevel >= 0)
                {
                    HandleStartLevel(_retryLevel);
                }
                else
                {
                    StartCurrentLevel();
                }
            }
        }

        private void StartCurrentLevel()
        {
            HandleStartLevel(levelList.currentLevelIndex);
        }

        /// <summary>
        /// The first-login mail is granted once, guarded by the flag on the user.
        /// </summary>
        private void OnFacebookLogIn()
        {
            if (!user.hasLoginFacebook)
            {
                user.hasLoginFacebook = true;
                user.AddLocalMail("facebook_login");
            }
            OnFacebookStateChange();
        }

        /// <summary>
        /// When logged in, the view refreshes only while visible, and friend ids are synced either
        /// way; on logout friend pictures are removed. Other states do nothing.
        /// </summary>
        private void OnFacebookStateChange()
        {
            if (facebookService.state == FacebookState.LoggedIn)
            {
                if (_viewState == UIFlow.ViewState.Visible)
                {
                    RefreshView();
                }
                SyncFacebookFriendIds();
            }
            else
            {
                if (facebookService.state == FacebookState.LoggedOut)
                {
                    view.RemoveFriendPictures();
                }
            }
        }

        private void UpdateUserPicture()
        {
            Sprite picture = imageCachingService.GetImage("fb" + facebookService.userId);
            if (picture != null)
            {
                view.SetUserPicture(picture, user.head);
            }
        }

        private void RefreshUserHead()
        {
            view.SetUserPicture(null, user.head);
        }

        /// <summary>
        /// Shows a reward bubble for each configured main-line level that has not been rewarded and
        /// has a config, keyed by level with its icon.
        /// </summary>
        private void RefreshMainLineReward()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();
            foreach (var configLevel in mainLineRewardConfigList.DicMainLineRewardConfig.Keys)
            {
                if (user.dicMainLineLevelRewarded.ContainsKey(configLevel))
                {
                }
                else
                {
                    var config = mainLineRewardConfigList.GetConfigByLevel(configLevel);
                    if (config != null)
                    {
                        dic.Add(configLevel, config.icon);
                    }
                }
            }
            view.UpdateLevelPicBubble(dic);
        }

        /// <summary>
        /// Shows heart bubbles for configured levels the player has reached but has not yet sent
        /// for, plus the extra levels from listSendAvatarNewLevel. With level_ids [10, 20, 30],
        /// maxLevelIndex 25 and 10 already sent, the list holds 20 followed by the extra levels.
        /// Nothing is shown without the activity or its config.
        /// </summary>
        private void RefreshAvatarHeart()
        {

            if (!activityConfig.sendHeartActivity)
                return;
            ILoveRewardConfig itemConfig;
            loveRewardConfigList.DicLoveRewardConfig.TryGetValue(activityConfig.sendHeartMainLevelNum, out itemConfig);
            if (null == itemConfig)
            {
                return;
            }
            List<int> levelids = new List<int>();
            if (user.dicSendAvatarMainLineLevel.ContainsKey(activityConfig.sendHeartMainLevelNum))
            {
                foreach (var configLevelid in itemConfig.level_ids)
                {
                    if (user.dicSendAvatarMainLineLevel[activityConfig.sendHeartMainLevelNum].Contains(configLevelid))
                    {
                    }
                    else
                    {
                        if (user.maxLevelIndex >= configLevelid)
                        {
                            levelids.Add(configLevelid);
                        }
                    }
                }
            }
            else
            foreach (var configLevelid in itemConfig.level_ids)
            {
                if (user.maxLevelIndex >= configLevelid)
                {
                    levelids.Add(configLevelid);
                }
            }
            levelids.AddRange(user.listSendAvatarNewLevel);
            view.UpdateLevelHeartBubble(levelids);
        }

        /// <summary>
        /// Sends the friend ids as one comma-joined string, such as "a,b,c"; with no friends an
        /// empty string is still sent.
        /// </summary>
        private void SyncFacebookFriendIds()
        {
            if(facebookService.state == FacebookState.LoggedOut)
            {
                return;
            }
            string friendList = "";
            List<FacebookUser> userList = facebookService.usersPlayingGame;
            if (userList != null && userList.Count > 0)
            {
                for (int k = 0; k < userList.Count; k++)
                {
                    FacebookUser friend = userList[k];
                    if (k > 0)
                    {
                        friendList += ",";
                    }
                    friendList += friend.facebookId;
                }
            }
            pitaya.syncFBFriendIds(friendList);
        }

        /// <summary>
        /// The total sums main and event level stars; a player without a name gets the localized
        /// default, which stays stored on the user.
        /// </summary>
        private void syncUserStars(int current_level, int level_stars, int level_score)
        {
            List<int> starList = user.levelStars;

            int star_total = 0;
            for (int i = 0; i < starList.Count; i++)
            {
                star_total += starList[i];
            }
            foreach(var s in user.eventLevelStars)
            {
                star_total += s;
            }
            
            if(string.IsNullOrEmpty(user.userName))
            {
                user.userName = localizationService.GetText("common_new_defaultname");
            }
            pitaya.syncPlayerData(user.userName,user.avatar, star_total, user.levelStars.Count, current_level, level_stars, level_score, user.recieve_heart, user.eventLevelScores.Count, user.currentBanner, null, false);
        }

        /// <summary>
        /// Writes the login time on ModelInstance's user; then, with daily login off, goes straight
        /// to the popup chain after 0.5 seconds. Otherwise the server is queried with activity 9's
        /// start and end dates, when that activity exists, and the reply goes to CheckInDataParse.
        /// </summary>
        private void syncCheckInData()
        {
            ModelInstance.Instance.user.currentLoginInTime = pitaya.serverDate.ToString();
            if (!activityConfig.dailyLogin)
            {
                Loom.QueueOnMainThread(() => { ShowPopupNotice(); }, 0.5f);
                return;
            }

            IActivity checkInactivityConfig = activityConfig.GetActivity(9);
            List<string> args = new List<string>();
            if (null != checkInactivityConfig)
            {
                args.Add(checkInactivityConfig.start_time.ToString("yyyyMMdd"));
                args.Add(checkInactivityConfig.over_time.ToString("yyyyMMdd"));
            }
            
            pitaya.getCheckIn(CheckInDataParse, false, args);
        }

        private void syncCheckAllData()
        {
            pitaya.checkAll(CheckAllCallBack, false);
        }

        /// <summary>
        /// Grants the newbie reward once, only when the player is exactly at hotUpdateLevel;
        /// returns true so RefreshView saves the user.
        /// </summary>
        private bool syncNewBieActivity()
        {
            if (activityConfig.newBieActivity && user.maxLevelIndex == settings.hotUpdateLevel && !user.hasShowNewBieActivity)
            {
                user.shouldShowNewBieActivity = true;
                user.hasShowNewBieActivity = true;
                rewardHelper.AddRewardByID(activityConfig.newBieRewardId);
                //打点
                var eventValue = new Dictionary<string, string>();
                eventValue["type"] = "newbie_coming_reward";
                eventValue["amount"] = 1.ToString();
                pitaya.pushLog(eventValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Status 200 and 201 both store the login-day count and differ only in the
        /// first-continuous-login flag; other statuses change nothing, and parse errors are logged.
        /// </summary>
        private void CheckAllCallBack(string json)
        {
            try
            {
                JSONNode result = JSON.Deserialize(json);
                int status = result.GetInt("status");
                if (status == 200)
                {
                    int loginDays = result.GetInt("content");
                    user.curContinousLoginDay = loginDays;
                    user.isFirstContinousLogin = true;
                }
                else if (status == 201)
                {
                    int loginDays = result.GetInt("content");
                    user.curContinousLoginDay = loginDays;
                    user.isFirstContinousLogin = false;
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Failed to get CheckInData: " + json, ex.Message);
            }
        }

        /// <summary>
        /// Same request shape as syncCheckInData, using activity 20; skipped when event login is
        /// off.
        /// </summary>
        private void syncEventCheckinData()
        {
            if(!activityConfig.eventLogin)
            {
                return;
            }
            IActivity checkInactivityConfig = activityConfig.GetActivity(20);
            List<string> args = new List<string>();
            if (null != checkInactivityConfig)
            {
                args.Add(checkInactivityConfig.start_time.ToString("yyyyMMdd"));
                args.Add(checkInactivityConfig.over_time.ToString("yyyyMMdd"));
            }
            pitaya.eventCheckIn(EventCheckInDataParse, false, args);
        }

        private void EventCheckInDataParse(string json)
        {
            try
            {
                JSONNode result = JSON.Deserialize(json);
                int status = result.GetInt("status");
                if (status == 200)
                {
                    // The mail, save and mail-list update run together one second later on the
                    // main thread.
                    Loom.QueueOnMainThread(() =>
                            {
                                user.AddLocalMail(activityConfig.eventLoginMailID);
                                saveUserdata.Dispatch(true);
                                updateMail.Dispatch();
                            }, 1f);
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Failed to get EventCheckInData: " + json, ex.Message);
            }
        }

        /// <summary>
        /// Every path, including failure, queues ShowPopupNotice after 0.5 seconds, so the login
        /// popups continue.
        /// </summary>
        private void CheckInDataParse(string json)
        {
            try
            {
                JSONNode result = JSON.Deserialize(json);
                int status = result.GetInt("status");
                if (status == 200)
                {

                    JSONArray content = result.GetCollection("content");
                    // The day is taken three hours back, so at 02:00 the previous day's date is
                    // matched.
                    DateTime nowDate = DateTime.Now.AddHours(-3);
                    string date = nowDate.ToString("yyyyMMdd");
                    bool isSameDay = true;
                    int count = 0;
                    foreach (var c in content)
                    {
                        // Entries containing this substring are skipped and not counted.
                        string one = c.AsString();
                        if(one.IndexOf("201607") != -1)
                        {
                            continue;
                        }
                        // isSameDay stays true only if today's date is absent from the list; that
                        // value becomes hasCheckInDay.
                        if (one == date)
                        {
                            isSameDay = false;
                        }
                        count++;
                    }

                    // When the count reaches the number of configured login days, check-in is
                    // closed: hasCheckInDay is false whatever the dates were.
                    if (count >= loginActivityConfigList.LoginActivityConfigs.Count)
                    {
                        user.hasCheckInDay = false;
                        user.checkInCount = count;
                        Loom.QueueOnMainThread(() => { ShowPopupNotice(); }, 0.5f);
                        return;
                    }
                    else
                    {
                        user.hasCheckInDay = isSameDay;
                        user.checkInCount = count;
                    }

                }
                else
                {
                    user.hasCheckInDay = false;
                }
                Loom.QueueOnMainThread(() => { ShowPopupNotice(); }, 0.5f);
            }
            catch (Exception ex)
            {
                Log.Warning("Failed to get CheckInData: " + json, ex.Message);
                Loom.QueueOnMainThread(() => { ShowPopupNotice(); }, 0.5f);
            }
        }

        /// <summary>
        /// This flag and the next four are set once per mediator instance and are not cleared in
        /// OnRemove.
        /// </summary>
        private bool syncUserData;

        private bool isSyncCheckIn;

        private bool _checkUnlock;

        private bool isGetavatarHeart;

        private bool _hasCheckedCallBackOldPlayer;

        /// <summary>
        /// Set by UpdateLevelOpenAvatar and cleared when DoHandleStartLevel goes to the avatar
        /// unlock screen.
        /// </summary>
        int newUnlockAvatarID;
        /// <summary>
        /// Set by View_onReachLockLevel; cleared by DoHandleStartLevel and by lock clicks that
        /// start a level.
        /// </summary>
        int map_unlock_level;

        public void SetMapAvatar(bool show)
        {
            view.SetMapAvatar(show);
        }
	    
	    /// <summary>
	    /// Showing friends refetches them from the server; hiding just clears them from the map.
	    /// </summary>
	    public void SetMapFriendAvatar(bool show)
	    {
            if (show)
            {
                RefreshFriendsOnMap();
            }
            else
            {
                view.ClearMapFriends();
            }
	    }

        /// <summary>
        /// Dragging is on only when the stack is exactly the world map with its two HUDs and no UI
        /// has claimed it through ForceSetWorldMapDrag; the null checks cover calls that arrive
        /// when view is null.
        /// </summary>
        public void SetWorldMapDrag()
        {
            if (uiFlow.screenStack.Equals("WorldMap|BottomAppHUD|AppHUD") && selfManagedUI.Count == 0)
            {
                if (view != null)
                    view.SetFingerGesture(true);
            }
            else
            {
                if(view != null)
                    view.SetFingerGesture(false);
            }
        }

        /// <summary>
        /// Sends funnel points only for levels 3 and 20: level 3 gives 351 when skipped and 352
        /// when finished, level 20 gives 2051 and 2052.
        /// </summary>
        public void OnCornerAnimationStop(bool isSkip)
        {
            if (user.maxLevelIndex <= 36)
            {
                if (user.maxLevelIndex == 3 || user.maxLevelIndex == 20)
                {
                    int trackingpoint = 0;
                    if (isSkip)
                    {
                        trackingpoint = user.maxLevelIndex * 100 + 51;
                        trackFunnel.Dispatch(trackingpoint, "pushed movie skip button of level " + user.maxLevelIndex);
                    }
                    else
                    {
                        trackingpoint = user.maxLevelIndex * 100 + 52;
                        trackFunnel.Dispatch(trackingpoint, "movie end of level " + user.maxLevelIndex);
                    }
                }
            }
        }

        /// <summary>
        /// true releases the UI's claim and false adds it; either way SetWorldMapDrag recomputes,
        /// so dragging returns only after every claim is released.
        /// </summary>
        public void ForceSetWorldMapDrag(bool value, string ui)
        {
            if (value)
            {
                if (selfManagedUI.Contains(ui))
                {
                    selfManagedUI.Remove(ui);
                }
                SetWorldMapDrag();
            }
            else
            {
                if (!selfManagedUI.Contains(ui))
                {
                    selfManagedUI.Add(ui);
                }
                SetWorldMapDrag();
            }
        }

        public void OnRefreshMiniLeve(WorldMapMiniLevelView miniLevel)
        {
            RefreshMiniLevel(miniLevel);
        }

        /// <summary>
        /// The corner callback plays the corner animation, and the mail for that corner is added,
        /// saved and announced right after the call. After the animation the UI locks for 0.8
        /// seconds and the treasure screen opens if unlockCornerDic has a key equal to the player's
        /// top level.
        /// </summary>
        public void OnRefreshCorner(WorldMapCorner corner)
        {
            int maxLevel = user.maxLevelIndex;
            corner.SetState(maxLevel, (index) => 
            {
                view.ShowCornerAnim(index,new System.Action(()=> {
                    NGUIMask.CurrentInstance.LockUI(0.8f);
                    foreach (var key in unlockConfigList.unlockCornerDic)
                    {
                        if (key.Key == maxLevel)
                        {
                            managedViewEvent.Dispatch("!ShowCornerTreasure");
                            break;
                        }
                    }
                }));
                user.AddLocalMail("corner_" + index);
                saveUserdata.Dispatch(true);
                updateMail.Dispatch();
            });
        }
        /// <summary>
        /// Sums stars for indices from start up to but not including end; event levels go to
        /// GetEventStarsOfLevelRange. Main levels at 10000 or more are moved down by 9000, so 10005
        /// reads index 1005. With 30 stored entries, start 24 and end 36 sum indices 24 to 29, and
        /// a start at or past the end of the list gives 0.
        /// </summary>
        private int GetStarsOfLevelRange(int start, int end)
        {
            if (LevelType.IsEventLevel(start))
            {
                return GetEventStarsOfLevelRange(start, end);
            }
            else
            {
                //兼容之前每日挑战和boss的星星数
                if (start >= 10000)
                {
                    start -= 9000;
                }
                if (end >= 10000)
                {
                    end -= 9000;
                }
            }

            List<int> levelStars = user.levelStars;

            if (start >= levelStars.Count)
            {
                return 0;
            }
            int starNum = 0;
            for (int i = start; i < levelStars.Count && i < end; i++)
            {
                starNum += levelStars[i];
            }
            return starNum;
        }

        /// <summary>
        /// Levels at 13000 or more drop 10000 first, then both bounds become offsets from
        /// EVENT_BASE_LEVEL into eventLevelStars; the sum works like the main one.
        /// </summary>
        private int GetEventStarsOfLevelRange(int start,int end)
        {
            if (start >= 13000)//boss新手
            {
                start -= 10000;
            }
            if (end >= 13000)//boss新手
            {
                end -= 10000;
            }
            start -= LevelType.EVENT_BASE_LEVEL;
            end -= LevelType.EVENT_BASE_LEVEL;
            List<int> levelStars = user.eventLevelStars;
            if (start >= levelStars.Count)
            {
                return 0;
            }
            int starNum = 0;
            for (int i = start; i < levelStars.Count && i < end; i++)
            {
                starNum += levelStars[i];
            }
            return starNum;
        }

        /// <summary>
        /// The theme's star range covers theme.star / 3 levels from its start, so a star value of
        /// 36 counts 12 levels. A mini level counts as unlocked when it was stored as unlocked, or
        /// when both its star and level requirements are met.
        /// </summary>
        private void RefreshMiniLevel(WorldMapMiniLevelView miniLevelView)
        {
            int startLevel = miniLevelView.worldMapStartLevel;
            int miniID = miniLevelView.miniID;
            int curStars = 0;
            IThemeLevel theme = themeList.getThemeByLevel(startLevel);
            curStars = GetStarsOfLevelRange(theme.start_level, theme.start_level + theme.star / 3);
            
            IMiniChar miniChar = miniCharDic.getMiniCharByID(miniID);
            int levelScore = 0;
            string tips = "";
            int currentLevel = user.levelStars != null ? user.levelStars.Count : 0;
            bool isDone = user.miniLevelData.IsMapMiniUnlock(miniID);
            if (isDone || (curStars >= miniChar.unlock_stars && currentLevel>=miniChar.unlock_level))
            {
                levelScore = user.miniLevelData.GetLevelScoresByID(miniChar.id).Count;
                tips = localizationService.GetText("mini_board_complete_text");
            }
            else
            {
                int remainStar = miniChar.unlock_stars - curStars;
                remainStar = remainStar < 0 ? 0 : remainStar;
                tips = localizationService.GetText("mini_board_remain_text", remainStar.ToString());
            }

            bool isGet = user.miniLevelData.isMapMiniGot(miniID);
            // A score count of 3 the first time sets state 1 and records the mini as got, so later
            // refreshes set state 2; any other count sets -1.
            if (levelScore == 3 && !isGet)
            {
                miniLevelView.SetMiniState(1);
                user.miniLevelData.AddMapGotMiniID(miniID);
                user.miniLevelData.currentMiniID = miniID;
                saveUserdata.Dispatch(true);
            }
            else if (levelScore == 3)
            {
                miniLevelView.SetMiniState(2);
            }
            else
            {
                miniLevelView.SetMiniState(-1);
            }

            miniLevelView.SetStars(levelScore);

            miniLevelView.SetTxt(tips);

            //progressview
            miniLevelView.requireStarNum = miniChar.unlock_stars;
            miniLevelView.currentStarNum = curStars;
            miniLevelView.currentLevel = currentLevel;
            miniLevelView.unlockLevel = miniChar.unlock_level;
            // Progress is capped at 1; 24 of 30 stars gives 0.8.
            float progress = (float)curStars / (float)miniChar.unlock_stars;
            progress = Mathf.Min(1, progress);
            string tipsA = localizationService.GetText("worldmap_tip_total_star_new", localizationService.GetText(theme.themeName_key), miniChar.unlock_stars - curStars);
            string strLeft = curStars.ToString();

            miniLevelView.payUnlock = OnPayUnlock;
            // The pay price is the missing stars times starPrice, cut to an int: 30 required, 24
            // owned and a price of 2.5 give 15.
            miniLevelView.SetStarProgress(strLeft, tipsA, miniChar.unlock_stars, progress, (int)((miniChar.unlock_stars - curStars) * settings.starPrice));
            miniLevelView.SetMiniLockState(isDone);
        }

        /// <summary>
        /// Pays only when currency covers the price: the balance change is synced to the server,
        /// the pay-check mission gets the spend, and doneAction runs. With too little currency
        /// nothing happens and doneAction is not called.
        /// </summary>
        private void OnPayUnlock(int price,int miniID, Action doneAction)
        {
            Debug.LogWarning("OnPayUnlock = "+price);
            if (user.currency >= price)
            {
                long luid = 1;
                pitaya.syncEcnomicLaw(user.HandleCurrency(-price, false, "UnlockMini:" + miniID, luid), "UnlockMini:" +miniID);
                payCheckMissionDone.Dispatch(new MissionVO(3, 0, price, false));
                if (doneAction != null)
                {
                    doneAction();
                }
            }
        }

        /// <summary>
        /// Page start and mini id are stored on the user before the dispatch that opens the mini
        /// level screen.
        /// </summary>
        public void OnMiniLevelClick(WorldMapMiniLevelView miniLevel)
        {
            audioService.Play(AudioId.NeutralButtonReal, true);
            user.currentMapStartLevel = miniLevel.worldMapStartLevel;
            user.miniLevelData.currentMiniID = miniLevel.miniID;
            managedViewEvent.Dispatch(_screenId + "!ShowMiniLevel");
        }

        public void OnShowMiniLevel(WorldMapMiniLevelView miniLevel)
        {
            OnMiniLevelClick(miniLevel);
        }

        /// <summary>
        /// The unlock is recorded and saved as soon as the lock is tapped.
        /// </summary>
        public void OnMiniLockClick(int miniID)
        {
            audioService.Play(AudioId.MiniStageUnclock, true);
            user.miniLevelData.AddMapUnlockMiniID(miniID);
            saveUserdata.Dispatch(true);
        }

        public void OnGotMini(int miniID)
        {
            audioService.Play(AudioId.NeutralButtonReal, true);
            managedViewEvent.Dispatch(_screenId + "!ShowMiniResult");
        }

        /// <summary>
        /// Clearing newLevelStars stops later RefreshViewMap calls from passing the stars and their
        /// sound again.
        /// </summary>
        private void OnDelayAction()
        {
            if (user.newLevelStars > 0)
            {
                user.newLevelStars = 0;
            }
        }

        /// <summary>
        /// Resetting the flag makes ShowFriendsOnMap fetch again instead of redrawing the cached
        /// list.
        /// </summary>
        private void RefreshFriendsOnMap()
        {
            view.ClearMapFriends();
            isFriendDataUpdated = false;
            ShowFriendsOnMap();
        }

        private bool isFriendDataUpdated = false;
        /// <summary>
        /// The first call requests friends from the server and later calls redraw the cached list.
        /// The flag is set before the request, so repeated calls while it is pending don't send
        /// another.
        /// </summary>
        private void ShowFriendsOnMap()
        {
            view.imageCache = imageCachingService;
            if (!isFriendDataUpdated)
            {
                isFriendDataUpdated = true;
                pitaya.getFriendList(FriendType.AllFriend, LoadAllDataCallBack);
            }
            else if (user.allFriends != null && user.allFriends.Count != 0)
            {
                view.ShowFriendOnMap(user.allFriends);
            }
            
        }

        /// <summary>
        /// Rebuilds allFriends from the reply, skipping entries without a uid. The server level
        /// gets 1 added, and a missing Facebook id falls back to the uid. A non-200 status resets
        /// the flag so the next show fetches again. Friends are drawn afterwards whenever the list
        /// is nonempty, even after a parse error.
        /// </summary>
        public void LoadAllDataCallBack(string json)
        {
            try
            {
                JSONNode result = JSON.Deserialize(json);
                int status = result.GetInt("status");
                if (status == 200)
                {
                    JSONArray content = result.GetCollection("content");
                    FriendData friend = null;
                    user.allFriends.Clear();
                    foreach (var j in content)
                    {
                        string uid = j.GetString("uid");
                        if (string.IsNullOrEmpty(uid))
                        {
                            continue;
                        }
                        friend = new FriendData();
                        friend.fb_id = j.GetString("fb_id");
                        friend.uid = uid;
                        friend.level = j.GetInt("level") + 1;
                        friend.avatar = j.GetInt("avatar");
                        if (string.IsNullOrEmpty(friend.fb_id))
                        {
                            friend.fb_id = friend.uid;
                        }
                        user.allFriends.Add(friend);
                    }
                }
                else
                {
                    // 获取失败就再获取？
                    isFriendDataUpdated = false;
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Failed to load friend data: " + json, ex.Message);
            }
            if (user.allFriends != null && user.allFriends.Count != 0)
            {
                view.ShowFriendOnMap(user.allFriends);
            }
        }

        /// <summary>
        /// App start only triggers the gacha data update.
        /// </summary>
        private void StartApp()
        {
            updateGachaData.Dispatch();
        }

        //检查并显示需要弹出的公告(有pop&&达到显示条件)
        private void ShowPopupNotice()
        {
            // Without a pending notice, or below its unlock level, the login popup chain continues
            // directly. Otherwise the notice is shown once, because pop_up is cleared, and this
            // method does not continue the chain itself.
            if (!noticeList.pop_up || noticeList.unlock_level > user.maxLevelIndex)
            {
                ShowNextLoginPopup(user, managedViewEvent);
                return;
            }
            noticeList.CheckByLevel(user.maxLevelIndex);
            noticeList.pop_up = false;
            noticeList.showNotice = null;
            managedViewEvent.Dispatch("!ShowPopupNotice");
        }

        // The popups that follow the notice at login, in their order.
        public static void ShowNextLoginPopup(IUser user, ManagedViewEventSignal managedViewEvent)
        {
            // Shows at most one popup per call, the first whose condition holds; the check-in and
            // continuous login popups need at least one level cleared.
            if (user.maxLevelIndex > 0 && user.hasCheckInDay)
            {
                managedViewEvent.Dispatch("!ShowPopupCheckIn");
            }
            else if (user.maxLevelIndex > 0 && user.isFirstContinousLogin)
            {
                managedViewEvent.Dispatch("!ShowContinousLoginBonus");
            }
            else if (user.shouldShowCallBack)
            {
                // 调用老玩家召回提示弹窗
                managedViewEvent.Dispatch("!ShowPopupCallBackOldPlayer");
            }
            else if (user.shouldShowNewBieActivity)
            {
                // 新手活动弹窗
                managedViewEvent.Dispatch("!ShowNewBieActivity");
            }
        }

        /// <summary>
        /// Flags the comeback popup when the activity is on, the player's level is high enough, and
        /// both the time since the stored login and the time since the last comeback reward exceed
        /// offTime. With offTime 100, an offline time of 150 and an award gap of 120 it is shown.
        /// An unparseable stored login time shows it at once.
        /// </summary>
        private void CheckCallBackOldPlayer()
        {
            if (!activityConfig.isCallBackOldPlayer || user.nextEnergyAtUnchange == 0)
            {
                return;
            }
            // Current server time is the last synced server date plus the seconds played since
            // that sync.
            DateTime curDate = pitaya.serverDate.AddSeconds(UnityEngine.Time.realtimeSinceStartup - pitaya.gameTimeOfLastSynServer);
            int curTime = Alsanor.ThreadSafe.Time.EpochTime(curDate.AddHours(-9));
            // 计算与当前时间之差
            int offLineTime = 0;
            DateTime lastTime;
            if (DateTime.TryParse(user.currentLoginInTime, out lastTime))
            {
                // Both times are shifted back nine hours, so the difference is unchanged; the
                // reward gap compares against the stored time in the same shifted scale.
                lastTime = lastTime.AddHours(-9);
                offLineTime = curTime - Alsanor.ThreadSafe.Time.EpochTime(lastTime);
                Debug.Log("~~~~~~offLineTime = " + offLineTime);
            }
            else
            {
                user.shouldShowCallBack = true;
                Debug.Log("~~~~~~offLineTime no Login Time Error ");
                return;
            }
            
            int offAwardTime = curTime - user.callBackLastRewardedTime;

            if (user.maxLevelIndex >= callBackActivityConfig.unLockLevel && offLineTime > callBackActivityConfig.offTime && offAwardTime > callBackActivityConfig.offTime)
            {
                user.shouldShowCallBack = true;
            }
        }
    }
}
