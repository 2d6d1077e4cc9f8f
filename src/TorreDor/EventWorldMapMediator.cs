/*
 * Drives the event world map screen by routing the view's click and refresh callbacks and several
 * signals into handlers. WireUp and TearDown attach and detach these in matching lists. Each level
 * click checks the player's stars and avatar against unlock rules. When a level may start, the
 * click handler writes the chosen level into levelList and dispatches a "!"-prefixed view event;
 * when it may not, it fills the shared commonConfirmContext and shows the common dialog.
 * RefreshView crossfades the music and prepares the event map activity objects, and it may show
 * the official rank once per day through two static flags. Map dragging stays on only while the
 * screen stack string matches exactly and selfManagedUI is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using calmefen;
using calmefen.Base;
using Pitaya.Services;


namespace TorreDor
{
    public class EventWorldMapMediator : ManagedMediator<IEventWorldMapView>
    {
        /// <summary>
        /// Static, so the value is shared by every instance of this mediator. Once RefreshView sets
        /// it to true, the official rank never shows again, because no code here sets it back to
        /// false.
        /// </summary>
        public static bool haveEnteredEvent = false;
        /// <summary>
        /// Only read here, where true blocks the official rank from showing. Nothing in this class
        /// assigns it.
        /// </summary>
        public static bool havePopup = false;
        
        [Inject]
        public ICustomLevelDic customLevelDic { get; set; }

        [Inject]
        public ICharacterInfoList characterList { get;set;}

        [Inject]
        public IPitayaService pitayaService { get; set; }

        [Inject]
        public IUser user { get; set; }
        
        [Inject]
        public ILocalizationService localizationService { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public ILevelList levelList{ get; set; }

        [Inject]
        public CurrentLevelIndexChangedSignal currentLevelIndexChanged  { get; set; }
        
        [Inject]
        public ICommonConfirm commonConfirmContext{ get; set; }
        
        [Inject]
        public ForceWorldMapDragSignal forceWorldMapDragSignal { get; set; }
        
        [Inject]
        public UpdateWorldMapStartLevel updateWorldMapStartLevel { get; set; }

        [Inject]
        public IActivityConfig activityConfig { get; set; }

        [Inject]
        public IUIState uiState { get; set; }

        [Inject]
        public QuitGameSignal quitGameSignal { get; set; }
        
        [Inject]
        public RemoveGameSignal removeGame { get; set; }
        
        [Inject]
        public SaveUserSignal saveUser { get; set; }
        
        [Inject]
        public UnlockEntrySignal unlockEntrySignal { get; set; }
        
        [Inject]
        public INewActivityConfigList newActivityConfigList { get; set; }
        
        [Inject]
        public RefreshActivityMissionNumSignal refreshActivityMissionNumSignal { get; set; }
        
        [Inject]
        public IEventTimeConfigList eventTimeConfigList { get; set; }

        /// <summary>
        /// Every view callback and signal added here has a matching removal in TearDown. The two
        /// AddEvent handlers are the exception: they are cleared together by view.RemoveAllEvent. A
        /// handler added here without a matching removal would keep firing after the view is gone.
        /// </summary>
        protected override void WireUp()
        {
            view.onRefreshSerialLevel += OnRefreshSerialLevel;
            view.onSerialLevelClicked += SerialLevelClicked;
            view.onRefreshEventSpecialLevel += OnRefreshEventSpecialLevel;
            view.onSpecialLevelClicked += SpecialLevelClicked;
            view.onUnlockAnimationFinished += AvatarReachedTarget;
            view.onLevelClicked += LevelClicked;
            view.onApplicationQuit += OnApplicationQuit;
            // Hands the inherited audioService to the view. TearDown sets it back to null.
            view.audioService = audioService;
            worldMapDragSignal.AddListener(SetWorldMapDrag);
            forceWorldMapDragSignal.AddListener(ForceSetWorldMapDrag);
            
            view.AddEvent<EventWorldMapOutOfMapIndexArg>(OnDragOutOfMapIndex);
            view.AddEvent<EventWorldMapWaitForNewMapArg>(OnDragWaitForNewMapIndex);
            
            quitGameSignal.AddListener(QuitGameFromSignal);
            unlockEntrySignal.AddListener(OnEntryUnlock);

            base.WireUp();
        }

        
        protected override void TearDown()
        {
            view.onRefreshSerialLevel -= OnRefreshSerialLevel;
            view.onSerialLevelClicked -= SerialLevelClicked;
            view.onRefreshEventSpecialLevel -= OnRefreshEventSpecialLevel;
            view.onSpecialLevelClicked -= SpecialLevelClicked;
            view.onUnlockAnimationFinished -= AvatarReachedTarget;
            view.onLevelClicked -= LevelClicked;
            view.onApplicationQuit -= OnApplicationQuit;
            view.audioService = null;
            worldMapDragSignal.RemoveListener(SetWorldMapDrag);
            forceWorldMapDragSignal.RemoveListener(ForceSetWorldMapDrag);
            quitGameSignal.RemoveListener(QuitGameFromSignal);
            unlockEntrySignal.RemoveListener(OnEntryUnlock);
            view.RemoveAllEvent();
            base.TearDown();
        }

        /// <summary>
        /// An auto-start stores an absolute level id, so the map index is rebuilt by subtracting
        /// the event area's first level id. For example, autoNextLevel = EVENT_AREAR_START_LEVEL +
        /// 4 gives index 4. The index is computed before autoNextLevel is zeroed, and the result of
        /// ClickHandleStartLevel is ignored.
        /// </summary>
        private void OnEntryUnlock()
        {
            if (uiState.worldMap.autoStartNextLevel)
            {
                ClickHandleStartLevel(uiState.worldMap.autoNextLevel - LevelType.EVENT_AREAR_START_LEVEL);
                uiState.worldMap.unlockNewLevel = false;
                uiState.worldMap.autoNextLevel = 0;
                uiState.worldMap.autoStartNextLevel = false;
                VictoryMediator.HaveCornerAnim = false;
            }
        }
        /// <summary>
        /// Names of UIs that currently hold map dragging off, with no duplicates. Any entry keeps
        /// dragging disabled. OnRemove clears the list.
        /// </summary>
        List<string> selfManagedUI = new List<string>();

        //pin map after corner anim
        bool IsPinMapAfterCornerAnim(int index)
        {
            // A null lookup counts as not pinned, so the method returns true only when a corner
            // animation exists for the level and has pinMap set.
            ICornerAnim cornerAnim = ModelInstance.Instance.cornerAnimationList.GetCornerAnimByLevel(index);
            if (cornerAnim != null && cornerAnim.pinMap == true)
            {
                return true;
            }
            return false;
        }
        public override void OnRemove()
        {
            selfManagedUI.Clear();
            base.OnRemove();
        }

        public override void RefreshView()
        {
            // Queued on the main thread with a 0.6 second delay. Whichever of Game, Chrismas_Game
            // or WorldMap is playing is crossfaded to Activity music when eventReplaceMusic is
            // set, otherwise to Normal. If none is playing, the crossfade starts from Game.
            Loom.QueueOnMainThread(() => {
                var eventMusic = activityConfig.eventReplaceMusic ? MusicStreamId.Activity : MusicStreamId.Normal;
                if (audioService.IsPlay(MusicStreamId.Game))
                {
                    audioService.Crossfade(MusicStreamId.Game, eventMusic);
                }
                else if (audioService.IsPlay(MusicStreamId.Chrismas_Game))
                {
                    audioService.Crossfade(MusicStreamId.Chrismas_Game, eventMusic);
                }
                else if (audioService.IsPlay(MusicStreamId.WorldMap))
                {
                    audioService.Crossfade(MusicStreamId.WorldMap, eventMusic);
                }
                else
                {
                    audioService.Crossfade(MusicStreamId.Game, eventMusic);
                }
            }, 0.6f);
            base.RefreshView();
            if (activityConfig.eventMap)
            {
                int id = activityConfig.currentEventMapId;
                view.setCurrentEventWorldMap(activityConfig);
                // Registers the level activity as the WorldMapActivity instance.
                // ClickHandleStartLevel reads that instance to map indices to level ids, and logs
                // an error and falls back when it is missing.
                WorldMapActivity.setInstance(WorldMapActivityLevel.getInstance());
                if (WorldMapActivityLevel.getInstance() != null)
                {
                    // Reward clearing runs before the activity refresh, and both need the instance
                    // registered just above.
                    WorldMapActivityLevel.getInstance().CheckClearEventLevelReward(managedViewEvent, user, pitayaService,uiState,newActivityConfigList);
                    WorldMapActivity.getInstance().refreshActivity(pitayaService,activityConfig, user, view,newActivityConfigList);   
                }
            }
            
            // && short-circuits, so GetCanRefresh is called only when the event was not entered
            // yet, the official rank is open and no popup is set. This matters because
            // GetCanRefresh also records the day and saves the user.
            var canRefresh = !haveEnteredEvent && activityConfig.openOfficialRank && !havePopup && GetCanRefresh();
            
            if (!haveEnteredEvent && activityConfig.openOfficialRank && !havePopup && canRefresh)
            {
                // The flag is set before the delayed show. A second RefreshView in the 1.4 second
                // wait then cannot queue another rank display.
                haveEnteredEvent = true;
                syncShowOfficialRank();
            }
            refreshActivityMissionNumSignal.Dispatch();
        }
        private void syncShowOfficialRank()
        {
            // The 1.4 second delay runs from this call, which comes after the music crossfade was
            // queued with its own 0.6 second delay.
            Loom.QueueOnMainThread(ShowOfficialRank, 1.4f);
        }

        private void ShowOfficialRank()
        {
            managedViewEvent.Dispatch("!ShowOfficialRank"); 
        }


        /// <summary>
        /// Returns true at most once for each day count. The count is the whole days since activity
        /// 400 started, plus one when the current hour is 12 or later but earlier than that start's
        /// hour. For example, with a start at 20:00 on day 0 and now at 15:00 on day 2, the
        /// difference is 1 day 19 hours, so Days = 1, add = 1 and days = 2. A stored record of 1 is
        /// then raised to 2, saved, and true is returned.
        /// </summary>
        private bool GetCanRefresh()
        {
            var isLastEvent = false;
            // Only the official rank activity's own map, with the rank open, can pass this check.
            if (activityConfig.currentEventMapId != activityConfig.officialRankActivityId || !activityConfig.openOfficialRank)
                return false;

            var now = ModelInstance.Instance.pitayaService.nowDate;
            var ts = now - activityConfig.GetActivity(400).start_time;
            int days = ts.Days;
            int add = 0;
            if (now.Hour >= 12)
            {
                if (now.Hour < activityConfig.GetActivity(400).start_time.Hour)
                    add = 1;
            }
            days = days + add;
            // Raising the stored record before returning true means a later call with the same day
            // count returns false.
            if (days > user.officialRankDayrecord)
            {
                isLastEvent = true;
                user.officialRankDayrecord = days;
                saveUser.Dispatch(false);
            }
            return isLastEvent;
        }

        protected override void OnEsc()
        {
            // Requires the exact stack string and finger gestures enabled, so Esc does nothing
            // while any overlay changes the stack or holds dragging off. The yes/no dialog's
            // confirm callback quits the application.
            if (uiFlow.screenStack.Equals("EventWorldMap|BottomAppHUD|AppHUD") && view.GetFingerGesture())
            {
                commonConfirmContext.btnLabel = localizationService.GetText("code_yes");
                commonConfirmContext.cancleBtnLabel = localizationService.GetText("code_no");
                commonConfirmContext.descLabel = localizationService.GetText("quit_game_confirm");
                commonConfirmContext.titleLabel = "";
                commonConfirmContext.callback = () => {
                    Application.Quit();
                };
                commonConfirmContext.state = (int)ModalView.ButtonWidgetsState.LEFT_CANCLE_RIGHT_CONFIRM;
                managedViewEvent.Dispatch("!" + ViewEvent.ShowCommonView);
            }
        }
        private void OnApplicationQuit()
        {
            // Dispatches the inherited escSignal, except while NGUI reports it is loading.
            if (!NGUITools.IsLoading)
                escSignal.Dispatch();
        }
        
        /// <summary>
        /// true releases this UI's hold on dragging and false adds one, then the drag state is
        /// recomputed. For example, if UIs A and B both send false the list holds two entries; A
        /// sending true leaves one, so dragging stays off until B also releases.
        /// </summary>
        public void ForceSetWorldMapDrag(bool value, string ui)
        {
            if (value)
            {
                if (selfManagedUI.Contains(ui))
                    selfManagedUI.Remove(ui);
                SetWorldMapDrag();
            }
            else
            {
                if (!selfManagedUI.Contains(ui))
                    selfManagedUI.Add(ui);
                SetWorldMapDrag();
            }
        }
        
        public void SetWorldMapDrag() 
        {
            // Drag is allowed only when the stack string matches exactly and no UI holds it off.
            // The view is null-checked before use.
            if (uiFlow.screenStack.Equals("EventWorldMap|BottomAppHUD|AppHUD") && selfManagedUI.Count == 0)
            {
                if(view != null) view.SetFingerGesture(true);
            }
            else
            {
                 if (view != null) view.SetFingerGesture(false);
            }
        }

        

        private void LevelClicked(int index)
        {
            audioService.Play(AudioId.NeutralButton, true);
            ClickHandleStartLevel(index);
        }

        private void SpecialLevelClicked(int levelId, int preLevelId)
        {
            audioService.Play(AudioId.NeutralButton, true);
            ClickHandleSpecialLevel(levelId, preLevelId);
        }
        private void SerialLevelClicked(List<int> levels, int preLevelId)
        {
            audioService.Play(AudioId.NeutralButton, true);
            ClickHandleSeriallLevel(levels, preLevelId);
        }

        /*
         * Called when a normal level is clicked on the event map: resolves the level id from the index
         * and starts the event level when it is unlocked.
         */
        bool ClickHandleStartLevel(int index)
        {
            // Pending auto-start and unlock flags are cleared first, so a manual click cancels any
            // queued auto-start.
            user.newLevelIndex = 0;
            uiState.worldMap.autoStartNextLevel = false;
            uiState.worldMap.unlockNewLevel = false;
            VictoryMediator.HaveCornerAnim = false;
            int levelId=0;
            bool result = false;
            // The fallback treats the index as an offset from the event area's first level. For
            // example, index 3 becomes EVENT_AREAR_START_LEVEL + 3.
            if (activityConfig.eventMap && WorldMapActivity.getInstance() != null)
            {
                levelId = WorldMapActivity.getInstance().getLevelIdByIndex(index, user);
            }
            else
            {
                Debug.LogError("get level id error: forget call setInstance !");
                levelId = index + LevelType.EVENT_AREAR_START_LEVEL;
            }
            // A non-positive id returns false and shows nothing.
            if (levelId <= 0)
            {
                Log.Info("not valid level id");
                return result;
            }
            // A level is playable if it is the area's first level or the previous id has stars.
            // The event jump flag, the free-start list, and CI or Staging builds also make it
            // playable. For example, EVENT_AREAR_START_LEVEL + 5 needs stars on + 4. If none of
            // these hold, the method returns false with no dialog.
            if (levelId == LevelType.EVENT_AREAR_START_LEVEL || user.GetStars(levelId - 1) > 0 || BuildEnvironmentService.type == BuildEnvironmentTypeId.CI || BuildEnvironmentService.type== BuildEnvironmentTypeId.Staging || activityConfig.eventJumpLevel || LevelType.EVENT_FREE_START_LEVEL.Contains(levelId))
            {
                // With avatar binding on, the current fight avatar's type must equal the type
                // configured for the level. Otherwise a message keyed by that required type is
                // shown and the level does not start.
                if (activityConfig.levelBindToAvatar)
                {
                    int avatarType = activityConfig.GetAvatarByLevel(levelId);
                    int needType = user.avatarData.GetAvatarType(user.avatarData.currentFightAvatarID);
                    if (avatarType == needType)
                    {
                        // currentLevelIndex is written before the changed signal and the start
                        // event, so their listeners see the new level.
                        levelList.currentLevelIndex = levelId;
                        currentLevelIndexChanged.Dispatch();
                        managedViewEvent.Dispatch("!" + ViewEvent.StartEventLevel);
                        result = true;
                    }
                    else
                    {
                        commonConfirmContext.Reset();
                        commonConfirmContext.descLabel = localizationService.GetText("eventmap_no_avatar_"+ avatarType);
                        commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
                        commonConfirmContext.titleLabel = "";
                        commonConfirmContext.icon = "waitnewlevel";
                        commonConfirmContext.state = (int)ModalView.ButtonWidgetsState.SINGLE_CONFIRM_MIDDLE;
                        managedViewEvent.Dispatch("!" + ViewEvent.ShowCommonView);
                    }
                }
                else
                {
                    levelList.currentLevelIndex = levelId;
                    currentLevelIndexChanged.Dispatch();
                    managedViewEvent.Dispatch("!" + ViewEvent.StartEventLevel);
                    result = true;
                }
            }
                
            // newLevelIndex is cleared again on every path that reaches here.
            user.newLevelIndex = 0;
            return result;
        }

        
        /*
         * Called when a hidden level is clicked on the event map.
         */
        void ClickHandleSpecialLevel(int levelId, int preLevelId)
        {
            // Same flag reset as ClickHandleStartLevel, done before validating the id.
            user.newLevelIndex = 0;
            uiState.worldMap.autoStartNextLevel = false;
            uiState.worldMap.unlockNewLevel = false;
            VictoryMediator.HaveCornerAnim = false;
            if(levelId <= 0)
            {
                Log.Info("not valid level id");
                return;
            }
            
            // The hidden level stays locked until preLevelId has stars. The message number is
            // preLevelId - StartLevelID + 2; for example, preLevelId = StartLevelID + 4 shows 6.
            // Without current map data the method returns silently.
            if (user.GetStars(preLevelId) == 0)
            {
                
                ActivityConfig.ActivityMapData data = activityConfig.GetCurrentActivityMapData();
                if (data != null)
                {
                    commonConfirmContext.Reset();
                    commonConfirmContext.descLabel = string.Format(localizationService.GetText("special_level_Challenge_key"),
                        preLevelId - data.StartLevelID + 2);
                    commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
                    commonConfirmContext.titleLabel = "";
                    commonConfirmContext.icon = "waitnewlevel";
                    commonConfirmContext.state = (int)ModalView.ButtonWidgetsState.SINGLE_CONFIRM_MIDDLE;
                    managedViewEvent.Dispatch("!" + ViewEvent.ShowCommonView);
                }
                return;
            }
            else 
            {
                // Set before the avatar and star checks, so currentLevelIndex is already updated
                // even on paths that return early.
                levelList.currentLevelIndex = levelId;

                ICustomLevel customLevel = customLevelDic.GetItemByLevel(levelId);
                ICharacterInfo charInfo = characterList.GetCharacterByID(customLevel.best_char);
                // The player must own best_char. When best_char is a multiple of
                // CHARACTER_NUM_LIMIT, any fight avatar of the same type matches; otherwise the
                // fight avatar id must equal best_char exactly.
                if (!user.avatarData.IsGotWithAvatar(customLevel.best_char) ||
                    (customLevel.best_char % CharacterConstants.CHARACTER_NUM_LIMIT == 0
                        ? user.avatarData.GetAvatarType(customLevel.best_char) !=
                          user.avatarData.GetAvatarType(user.avatarData.currentFightAvatarID)
                        : customLevel.best_char != user.avatarData.currentFightAvatarID))
                {
                    // A failed avatar check is still allowed through when the mini level data
                    // gives a non-zero id for charInfo. A zero id stops the method, and the named
                    // message is shown only if the character is found.
                    if (user.miniLevelData.GetMiniIDByAvatar(charInfo) == 0)
                    {
                        ICharacterInfo character = characterList.GetCharacterByID(customLevel.best_char);
                        if (character != null)
                        {
                            commonConfirmContext.Reset();
                            commonConfirmContext.descLabel = string.Format(
                                localizationService.GetText("special_Challenge _key"),
                                localizationService.GetText(character.avatar_name));
                            commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
                            commonConfirmContext.titleLabel = "";
                            commonConfirmContext.icon = "waitnewlevel";
                            commonConfirmContext.state = (int) ModalView.ButtonWidgetsState.SINGLE_CONFIRM_MIDDLE;
                            managedViewEvent.Dispatch("!" + ViewEvent.ShowCommonView);
                        }

                        return;
                    }
                }
                
                // An already starred hidden level opens the victory view instead.
                // currentLevelIndexChanged is not dispatched on this path.
                if (user.GetStars(levelId) != 0)
                {
                    managedViewEvent.Dispatch("!" + ViewEvent.ShowEventSpecialVictory);
                    return;
                }
                
            }

            currentLevelIndexChanged.Dispatch();
            managedViewEvent.Dispatch("!" + ViewEvent.ShowSpecialLevel);
        }

        void ClickHandleSeriallLevel(List<int> levels, int preLevelId)
        {
            // Unlike the other two handlers, this one validates preLevelId before resetting the
            // auto-start flags, so an invalid click leaves them untouched.
            if (preLevelId <= 0)
            {
                Log.Info("not valid level id");
                return;
            }
            user.newLevelIndex = 0;
            uiState.worldMap.autoStartNextLevel = false;
            uiState.worldMap.unlockNewLevel = false;
            VictoryMediator.HaveCornerAnim = false;
            if (user.GetStars(preLevelId) == 0)
            {
                ActivityConfig.ActivityMapData data = activityConfig.GetCurrentActivityMapData();
                if (data != null)
                {
                    commonConfirmContext.Reset();
                    // The same offset as the hidden level message, here passed through
                    // LevelType.GetLevelViewIndex for display.
                    commonConfirmContext.descLabel = string.Format(localizationService.GetText("special_level_Challenge_key"), LevelType.GetLevelViewIndex(preLevelId - data.StartLevelID + 2));
                    commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
                    commonConfirmContext.titleLabel = "";
                    commonConfirmContext.icon = "waitnewlevel";
                    commonConfirmContext.state = (int)ModalView.ButtonWidgetsState.SINGLE_CONFIRM_MIDDLE;
                    managedViewEvent.Dispatch("!" + ViewEvent.ShowCommonView);
                }
                return;
            }
            // Stores the clicked list for the serial level view opened by the next event.
            levelList.serialLevelLevels = levels;
            managedViewEvent.Dispatch("!" + ViewEvent.ShowSerialLevel);
        }

        void OnRefreshSerialLevel(WorldMapSerialLevelView serialLevelView)
        {
            // The state value is also searched in serialLevels, giving its position, or -1 when it
            // is not one of those levels.
            int serialLevelState = uiState.serialLevel.GetSerialLevelState(serialLevelView.serialLevels);
            serialLevelView.SetState(serialLevelState, serialLevelView.serialLevels.IndexOf(serialLevelState));
        }

        void OnRefreshEventSpecialLevel(WorldMapEventSpecialLevelView specialLevelView)
        {
            int score = user.GetScore(specialLevelView.levelId);
            // Any positive score shows the stars state; a score of zero or less keeps the level
            // hidden.
            specialLevelView.SetState(score > 0 ? EventSpecialLevelState.STARS : EventSpecialLevelState.HIDDEN);
        }


        void AvatarReachedTarget()
        {

        }

        void OnDragOutOfMapIndex(object sender, BaseEventArg arg)
        {
            // Skips while a confirm dialog already exists, so repeated drag events do not stack
            // dialogs.
            if (commonConfirmContext.isExist)
            {
                return;
            }
            commonConfirmContext.Reset();
            commonConfirmContext.descLabel = localizationService.GetText("out_of_map");
            commonConfirmContext.icon = "waitnewlevel";
            commonConfirmContext.state = (int)ModalView.ButtonWidgetsState.SINGLE_CONFIRM_MIDDLE;
            managedViewEvent.Dispatch("!" + ViewEvent.ShowCommonView);
        }
        void OnDragWaitForNewMapIndex(object sender, BaseEventArg arg)
        {
            // No next page config means no message is shown. Otherwise the text is formatted with
            // the config's month, day and hour.
            EventTimeItemConfig data = eventTimeConfigList.GetNextPageConfig(activityConfig.currentEventMapId);
            if (data == null)
            {
                return;
            }
            commonConfirmContext.Reset();
            commonConfirmContext.descLabel = localizationService.GetText("out_of_new_map",
                data.month, data.day, data.hour);
            commonConfirmContext.icon = "waitnewlevel";
            commonConfirmContext.state = (int)ModalView.ButtonWidgetsState.SINGLE_CONFIRM_MIDDLE;
            managedViewEvent.Dispatch("!" + ViewEvent.ShowCommonView);
        }
        
        void QuitGameFromSignal(string param)
        {
            // Removes the game and saves the user before forwarding param as a view event.
            removeGame.Dispatch();
            saveUser.Dispatch(false);
            managedViewEvent.Dispatch(param);
        }
    }
}
