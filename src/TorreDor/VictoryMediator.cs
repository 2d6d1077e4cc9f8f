/*
 * Runs the screen shown after a level is won. When the view is refreshed it picks which buttons
 * and icons to show and builds the title, stars and score. It also grants coins, energy, affection
 * hearts, serial-victory boxes, event currency and treasure-box rewards, then reports the result
 * to the mission, analytics and server services. RefreshView is the entry point: it runs
 * GetLevelAward, SetEventAward, DoShow and SetAvatarName in that order, then saves the user. The
 * view's button events lead to StartNextLevel, Quit or Restart. StartNextLevel and Quit go through
 * AdvanceToNextLevel, which routes by level type to the world map, the next level, an unlock
 * screen or back out. State is shared through the injected user, level list, activity config and
 * UI-state models, plus the public static HaveCornerAnim flag.
 */
using System;
using System.Linq;
using AppsFlyerSDK;
using EvleRix.Data;
using calmefen;
using strange.extensions.mediation.impl;
using System.Collections.Generic;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using Pitaya.Services;

namespace TorreDor
{
    /// <summary>
    /// Mediator for IVictoryView. The view raises events for its buttons, sounds and serial-victory
    /// previews, and this class handles them, filling the view through its setters.
    /// </summary>
    public class VictoryMediator : ManagedMediator<IVictoryView>
    {
        /// <summary>
        /// True while the player has not yet cleared the current event map. The value is read from
        /// a PlayerPrefs entry keyed by the event map id in RefreshView. AdvanceToNextLevel uses it
        /// to write that entry the first time the player moves past the last event level.
        /// </summary>
        private bool isFirstEventClear = false;
        /// <summary>
        /// Static, so it keeps its value across mediator instances. RefreshView resets it to false,
        /// CheckHaveCornerAnim sets it when the next event level has a corner animation, and
        /// AdvanceToNextLevel clears it again once it routes an event level.
        /// </summary>
        public static bool HaveCornerAnim = false;
        /// <summary>
        /// Used only by RefreshTreasureLevelAward. The rest of the class reads levelList instead.
        /// </summary>
        [Inject] public ILevelList levels { get; set; }
        [Inject] public IUser user { get; set; }
        [Inject] public ILevelList levelList { get; set; }
        [Inject] public RestartLevelSignal restartLevel { get; set; }
        [Inject] public UpdateAppUISignal updateAppUI { get; set; }
        [Inject] public RemoveGameSignal removeGame { get; set; }
        [Inject] public TrackFunnelSignal trackFunnel{ get; set; }
        [Inject] public CurrentLevelIndexChangedSignal currentLevelIndexChanged { get; set; }
        [Inject] public ISettings settings { get; set; }
        [Inject] public IFacebookService facebookService { get; set; }
        [Inject] public ShowMessageSignal showMessage { get; set; }
        [Inject] public IPitayaService pitaya { get; set; }
        [Inject] public ICustomLevelDic customLevelDic { get; set; }
        [Inject] public IMiniCharDic miniCharDic { get; set; }
        [Inject] public MissionDoneSignal missionDone { get; set; }
        [Inject] public SaveUserSignal saveUser { get; set; }
        [Inject] public ScoreAndObjectivesUpdatedSignal scoreAndObjectivesUpdated { get; set; }
        [Inject] public ICharacterInfoList avatar_dic { get; set; }
        [Inject] public IScoreRankArgs scoreRankArgs { get; set; }
        [Inject] public IUIState uiState { get; set; }
        [Inject] public IScoreAndObjectivesUpdatedArgs scoreAndObjectivesArgs { get; set; }
        [Inject] public IUnlockConfigList unlockConfigList { get; set; }
        [Inject] public PuzzleMissionDoneSignal puzzleMissionDone { get; set; }
        [Inject] public QuitGameSignal quitGameSignal { get; set; }
        [Inject] public GoBackToEditorSignal goBackToEditor { get; set; }
        [Inject] public IActivityConfig activity { get; set; }
        [Inject] public ILevelUnlockList levelUnlockList { get; set; }
        [Inject] public IEventShopItemList eventShopItemList { get; set; }
        [Inject] public IMainLineRewardConfigList mainLineRewardConfigList { get; set; }
        [Inject] public ILoveRewardConfigList loveRewardConfigList { get; set; }
        [Inject] public ICommonConfirm commonConfirmContext { get; set; }
        [Inject] public ISerialVictoryPiciConfigList serialVictoryPiciConfigList { get; set; }
        [Inject] public ITotalCollectActivityConfigList totalCollectActivityConfigList { get; set; }
        [Inject] public ISerialVictoryRewardConfigList serialVictoryRewardConfigList { get; set; }
        [Inject] public ISerialVictoryBoxConfigList serialVictoryBoxConfigList { get; set; }
        [Inject] public ILocalMailDic mailDic { get; set; }
        [Inject] public TotalCollectMissionDoneSignal totalCollectMissionDoneSignal { get; set; }
        [Inject] public IBuffDic buffDic { get; set; }

        /// <summary>
        /// Star sounds in order. PlayStarAudio indexes this list directly, so the view must pass 0,
        /// 1 or 2; any other value throws.
        /// </summary>
        IList<AudioId> _starSounds = new List<AudioId> () {
            AudioId.VictoryStar1,
            AudioId.VictoryStar2,
            AudioId.VictoryStar3,
        };
        

        #region implemented abstract members of EventMediator

        /// <summary>
        /// Lets the base mediator handle the escape key first, then forwards it to the view so the
        /// view can react in its own way.
        /// </summary>
        protected override void OnEsc()
        {
            base.OnEsc();
            view.OnEsc();
        }

        /// <summary>
        /// Subscribes every view event and the quit-game signal. TearDown removes exactly the same
        /// set, so any handler added here must also be removed there, or a destroyed mediator keeps
        /// receiving events.
        /// </summary>
        protected override void WireUp()
        {
            view.onNext += StartNextLevel;
            view.onRetry += Restart;
            view.onQuit += Quit;
            view.playVictorySound += PlayVictorySound;
            view.playStarAudio += PlayStarAudio;
            view.onMiniQuit += OnMiniQuit;
            // The signal is injected and outlives the view, so this listener must be removed in
            // TearDown.
            quitGameSignal.AddListener(QuitGameFromSignal);
            view.onSerialRePre += OnSerialRePre;
            view.onSerialBoxPre += OnSerialBoxPre;
        }

        protected override void TearDown()
        {
            view.onNext -= StartNextLevel;
            view.onRetry -= Restart;
            view.onQuit -= Quit;
            view.playVictorySound -= PlayVictorySound;
            view.playStarAudio -= PlayStarAudio;
            view.onMiniQuit -= OnMiniQuit;
            quitGameSignal.RemoveListener(QuitGameFromSignal);
            view.onSerialRePre -= OnSerialRePre;
            view.onSerialBoxPre -= OnSerialBoxPre;
        }

        /// <summary>
        /// Prepares the shared score-rank arguments and opens the rank panel. Three stars delays
        /// the panel's own display by 5 seconds, while 0 to 2 stars shows it at once. The dispatch
        /// itself is queued on the main thread 0.1 seconds later, so the arguments are set before
        /// the panel reads them.
        /// </summary>
        private void ShowScoreRank(int stars)
        {
            scoreRankArgs.showNPCScore = false;
            scoreRankArgs.delayShow = stars < 3 ? 0f : 5f;
            scoreRankArgs.refreshSelf = true;
            Loom.QueueOnMainThread(() => {
                managedViewEvent.Dispatch("!ShowScoreRank");
            }, 0.1f);
        }

        /// <summary>
        /// Entry point that fills the whole victory screen. While a loading screen exists it only
        /// hides the view and returns, so no rewards are granted and nothing is saved until a later
        /// refresh.
        /// </summary>
        public override void RefreshView()
        {
            if (LoadingHandler.CurrentInstance != null)
            {
                view.HideWhenLoading();
                return;
            }

            // Cleared here so that only the CheckHaveCornerAnim call inside DoShow can set it
            // again for this victory.
            HaveCornerAnim = false;
            // PlayerPrefs returns 0 when the key is missing, so a map the player has never cleared
            // counts as a first clear.
            isFirstEventClear = PlayerPrefs.GetInt("FirstEventClear" + activity.currentEventMapId, 0) == 0; // 当没有填值时为true
            view.SetActivity(activity);
            // This default is overwritten in both branches below. Event levels are limited by how
            // many event maps are shown, and all other levels by settings.maxLevel.
            bool isNextLevelValid = levelList.currentLevelIndex < LevelType.EVENT_AREAR_MAX_LEVEL;
            bool eventJumpNextLevel = false;
            if (LevelType.IsEventLevel(levelList.currentLevelIndex))
            {
                int eventLevelMax = ModelInstance.Instance.acitivtyConfigService.GetMaxShowMapCount();
                // A negative map count means no limit, so the full event range is used. Otherwise
                // the limit is the start level plus one block of EVENT_LEVEL_COUNT levels per
                // shown map. For example, a start of S, a count of 20 and 2 maps give S+40, so the
                // next level is valid only while the current index plus 1 is below S+40.
                int eventlimitLevel = (eventLevelMax >= 0) ? LevelType.EVENT_AREAR_START_LEVEL + LevelType.EVENT_LEVEL_COUNT * eventLevelMax : LevelType.EVENT_AREAR_MAX_LEVEL;
                isNextLevelValid = levelList.currentLevelIndex + 1 < eventlimitLevel;
                eventJumpNextLevel = activity.eventJumpLevel;

            }
            else
            {
                isNextLevelValid = levelList.currentLevelIndex + 1 < settings.maxLevel;
            }
            bool isTreasureLevel = LevelType.IsTreasureLevel(levelList.currentLevelIndex);
            bool isEventSpecialLevel = LevelType.IsEventSpecialLevel(levelList.currentLevelIndex);
            bool isSerialLevel = LevelType.IsSerialLevel(levelList.currentLevelIndex);
            bool isLongChallengeLevel = LevelType.IsLongChallengeLevel(levelList.currentLevelIndex);
            bool isHotUpdateLevel = user.maxLevelIndex == settings.hotUpdateLevel;
            // The world-map icon appears on the first clear of the final event level, or on
            // treasure, special event, serial, long-challenge and hot-update levels.
            bool showWorldMapIcon = (isFirstEventClear && levelList.currentLevelIndex + 1 == LevelType.EVENT_AREAR_MAX_LEVEL) || isTreasureLevel || isEventSpecialLevel || isSerialLevel
                                    || isLongChallengeLevel || isHotUpdateLevel;
            // Matches the index that CheckOpenEvaluateView looks up after the level index has
            // moved forward by one, so the button choice and the later prompt agree.
            bool evaluateLevelValid = !user.haveOpenedEvaluateView && settings.evaluateLevel.Contains(levelList.currentLevelIndex + 1);
            // The continue button replaces the plain next flow whenever there is no valid next
            // level, or the level type or a pending prompt needs the map flow.
            bool showContinueButton = (!isNextLevelValid || isTreasureLevel || isEventSpecialLevel || isSerialLevel || eventJumpNextLevel
                                       || evaluateLevelValid || isHotUpdateLevel);

            view.SetLevelNum(levelList.currentLevelIndex, settings.forceToNextLevel, showContinueButton, showWorldMapIcon);
            view.ShowAfterLoading();

            // Funnel ids encode the 1-based level number times 100. For example, index 4 gives 549
            // for this result-screen event, and StartNextLevel sends 550 for the same level.
            int eventId = (levelList.currentLevelIndex + 1) * 100 + 49;
            trackFunnel.Dispatch (eventId, "result screen of level " + (levelList.currentLevelIndex+1 ));

            // Milestone events are sent only for these exact values of user.newLevelIndex, plus
            // one event for level index 1001. Any failure from the analytics calls is logged and
            // swallowed, so the victory flow continues.
            try {
                if (user.newLevelIndex == 11) {
                    Dictionary<string, string> evParams = new Dictionary<string, string> {};
                    AppsFlyer.trackRichEvent("af_level_12_victory", evParams);
                }
                if (user.newLevelIndex == 17) {
                    Dictionary<string, string> evParams = new Dictionary<string, string> {};
                    AppsFlyer.trackRichEvent("af_level_18_victory", evParams);

                }
                if (user.newLevelIndex == 58) {
                    Dictionary<string, string> evParams = new Dictionary<string, string> {};
                    AppsFlyer.trackRichEvent("af_level_59_victory", evParams);
                }
                if (user.newLevelIndex == 120) {
                    Dictionary<string, string> evParams = new Dictionary<string, string> {};
                    AppsFlyer.trackRichEvent("af_level_120_victory", evParams);
                }
                if (user.newLevelIndex == 180) {
                    Dictionary<string, string> evParams = new Dictionary<string, string> {};
                    AppsFlyer.trackRichEvent("af_level_180_victory", evParams);
                }
                if(levelList.currentLevelIndex == 1001){
                    Dictionary<string, string> evParams = new Dictionary<string, string> {};
                    AppsFlyer.trackRichEvent("af_level_1002_victory", evParams);
                }
            }
            catch(Exception e)          // 捕获异常
            {
                Debug.LogError("AppsFlyer:trackRichEvent Error");
            }
            // The order matters. Rewards are granted first, then event or treasure rewards, then
            // the screen content. The final saveUser call persists everything these steps changed.
            GetLevelAward();
            SetEventAward();
            DoShow();
            SetAvatarName();

            if (Tapjoy.IsConnected)
            {
                Tapjoy.SetUserLevel(levelList.currentLevelIndex + 1);
            }

            // Treasure levels also report the clear to the world-map reward logic before the save.
            if (LevelType.IsTreasureLevel(levelList.currentLevelIndex))
            {
                WorldMapRewardLevel.checkClearLevel();
            }
            saveUser.Dispatch(false);
            updateAppUI.Dispatch();
        }

        /// <summary>
        /// Clears both boosted-avatar names first, so a name from an earlier activity never stays
        /// on screen. Each name is then looked up by the activity's avatar id multiplied by
        /// CHARACTER_NUM_LIMIT.
        /// </summary>
        void SetAvatarName()
        {
            view.themeScoreUpAvatar = "";
            view.toysScoreUpAvatar = "";

            if (activity.themeScoreUpAvatar > 0)
            {
                view.themeScoreUpAvatar = localizationService.GetText("sumikko_name_" + (activity.themeScoreUpAvatar * CharacterConstants.CHARACTER_NUM_LIMIT), new object[] { });
            }

            if (activity.toysScoreUpAvatar > 0)
            {
                view.toysScoreUpAvatar = localizationService.GetText("sumikko_name_" + (activity.toysScoreUpAvatar * CharacterConstants.CHARACTER_NUM_LIMIT), new object[] { });
            }
        }
        
        
        /// <summary>
        /// Clears the new-max-level flag when the screen closes, so a later victory on the same
        /// level is not treated as a first clear.
        /// </summary>
        protected override void OnHide()
        {
            user.isMaxLevelNew = false;
            view.Remove();
            base.OnHide();
        }

        /// <summary>
        /// Handles a quit request that arrives by signal rather than from the view. It removes the
        /// running game and saves before forwarding the string parameter as the view event to
        /// dispatch.
        /// </summary>
        void QuitGameFromSignal(string param)
        {
            removeGame.Dispatch();
            saveUser.Dispatch(false);
            managedViewEvent.Dispatch(param);
        }

        /// <summary>
        /// Builds the visible result. It sets the title by level type, then the avatar, stars and
        /// score; mini levels get their own stars and score. It then reports missions, opens the
        /// score rank, refreshes next-goal hints and objective icons, and may queue a notice that
        /// the serial-victory period has ended.
        /// </summary>
        protected void DoShow()
        {
            CheckHaveCornerAnim();
            if (LevelType.IsEventLevel(levelList.currentLevelIndex))
            {
                // Two event maps use their own title keys. Map 81 numbers its levels within each
                // block of EVENT_LEVEL_COUNT. For example, with a count of 10 and an offset of 13
                // from the event start, the title shows level 4.
                if (activity.currentEventMapId == 23)
                {
                    view.titleText = localizationService.GetText("new_year_stage_title");
                }
                else if (activity.currentEventMapId == 81)
                {
                    int idx = levelList.currentLevelIndex - LevelType.EVENT_AREAR_START_LEVEL;
                    view.titleText = localizationService.GetText("Serial_Level_title", ((idx) % (LevelType.EVENT_LEVEL_COUNT) + 1));
                }
                else
                {
                    // When no free start levels are configured, the title uses the raw 1-based
                    // offset into the event area; otherwise the offset is first mapped through
                    // GetLevelViewIndex.
                    if (LevelType.EVENT_FREE_START_LEVEL.Count <= 0)
                    {
                        view.titleText = localizationService.GetText("summer_event_stage_title", levelList.currentLevelIndex +1 - LevelType.EVENT_AREAR_START_LEVEL);
                    }
                    else
                    {
                        view.titleText = localizationService.GetText("summer_event_stage_title", LevelType.GetLevelViewIndex(levelList.currentLevelIndex +1 - LevelType.EVENT_AREAR_START_LEVEL));
                    }
                }
            }
            else if (LevelType.IsTreasureLevel(levelList.currentLevelIndex))
            {
                view.titleText = localizationService.GetText("bonus_stage_title", levelList.currentLevelIndex + 1 - LevelType.TREASURE_BASE_LEVEL);
            }
            else if (LevelType.IsEventSpecialLevel(levelList.currentLevelIndex))
            {
                view.titleText = localizationService.GetText("special_level_title_key");
            }
            else if (LevelType.IsSerialLevel(levelList.currentLevelIndex))
            {
                // The title number is the level's 1-based position in the serial level list.
                // Reaching this branch also saves the serial-level state to the user.
                int title_num = levelList.serialLevelLevels.IndexOf(levelList.currentLevelIndex) + 1;
                view.titleText = localizationService.GetText("Repeated_checkpoint_title", title_num);
                uiState.serialLevel.SaveToUser();
            }
            else if (LevelType.IsLongChallengeLevel(levelList.currentLevelIndex))
            {
                int longChallengeEventId = ModelInstance.Instance.acitivtyConfigService.currentEventMapId;
                LongChallengeConfig.LongChallengeInfo curInfo = ModelInstance.Instance.longChallengeConfig.GetChallengeInfo(longChallengeEventId, levelList.currentChallengeID);
                // Numbered from the challenge's configured minimum level. For example, an index
                // equal to minLevelID minus 1 is titled level 1.
                int longChallengeLevel = levelList.currentLevelIndex - curInfo.minLevelID + 2;
                view.titleText = localizationService.GetText("longchallenge_level_prestart_title", longChallengeLevel);
            }
            else if (levelList.currentLevelIndex >= 10000) // 2.2第十章
            {
                // Indices of 10000 and above are shifted for display. For example, index 10000 is
                // titled 10000 + 1 - 9040 = 961.
                view.titleText = localizationService.GetText("ui_defeat_title", levelList.currentLevelIndex + 1 - 9040);
            }
            else
            {
                view.titleText = localizationService.GetText("ui_defeat_title", levelList.currentLevelIndex + 1);
            }
            RefreshSumikkoAnimation();

            var score_str = localizationService.GetText("ui_score");
            var thousands_str = localizationService.GetText("thousands_separator");

            // Stars and score come from the victory UI state filled by the game. The mini-level
            // branch below may replace both before missions and the score rank use them.
            int stars = uiState.victoryView.totalStars;
            int score = uiState.victoryView.totalScore;
            bool is_star_new = user.isStarsNew;
            view.SetStars(stars, is_star_new);
            view.SetScore(score, score_str, thousands_str, is_star_new, stars);
            view.SetHappinessScore(uiState.victoryView.happinessScore, thousands_str);
            view.SetRefillBadge(ShouldShowRefillBadge());

            // Sharing is offered only for a three-star result.
            if (stars < 3)
            {
                view.SetShareButton(false);
            }
            else
            {
                view.SetShareButton(true);
            }

            // Sends the totals before any mini-level override, so the server receives the victory
            // state's stars and score.
            syncUserStars(levelList.currentLevelIndex + 1, stars, score);

            // Mini levels switch the screen id, which prefixes the view events dispatched by
            // OnMiniQuit and the serial previews. They also show stars and score from the
            // mini-level data, using the last entry of the score list as the latest result.
            if (LevelType.GetLevelType(levelList.currentLevelIndex) == LevelType.TypeID.Mini)
            {
                _screenId = "MiniVictory";
                int curMiniID = user.miniLevelData.currentMiniID;
                if (curMiniID > 0)
                {
                    stars = user.miniLevelData.GetLevelStarByLevel(levelList.currentLevelIndex);
                    view.SetStars(stars, is_star_new);
                    List<int> levelScores = user.miniLevelData.GetLevelScoresByID(curMiniID);
                    // An empty score list gives -1 here, and then the score is left as set above.
                    int curLength = levelScores.Count - 1;
                    if (curLength >= 0)
                    {
                        score = levelScores[curLength];
                        view.SetScore(score, score_str, thousands_str, is_star_new, stars);
                        view.SetHappinessScore(uiState.victoryView.happinessScore, thousands_str);
                    }
                    IMiniChar miniChar = miniCharDic.getMiniCharByID(curMiniID);
                    var title = localizationService.GetText("minivictory_title", levelScores.Count.ToString());
                    view.SetStr(title, localizationService.GetText(miniChar.detail));
                }
                RefreshLevelProgress();
            }
            else
            {
                _screenId = "Victory";
            }
            // Mission reports use numeric type codes with the level number or a sub-code. Types 15
            // and 16 report per-color totals and the largest per-move count for colors 0 to 5 as
            // sub-codes 10 to 15, with sub-code 17 for all colors. The boss report is sent only
            // when the level has a boss, and the type-8 report only below index 999.
            missionDone.Dispatch(new MissionVO(1, levelList.currentLevelIndex + 1, 1, false));
            if (levelList.level.hasBoss)
            {
                missionDone.Dispatch(new MissionVO(3, levelList.currentLevelIndex + 1, 1, false));
            }
            if (levelList.currentLevelIndex < 999)
            {
                missionDone.Dispatch(new MissionVO(8, 0, 1, false));
            }
            missionDone.Dispatch(new MissionVO(15, 10, uiState.victoryView.GetColorCount(ColorId.Color0), true));
            missionDone.Dispatch(new MissionVO(15, 11, uiState.victoryView.GetColorCount(ColorId.Color1), true));
            missionDone.Dispatch(new MissionVO(15, 12, uiState.victoryView.GetColorCount(ColorId.Color2), true));
            missionDone.Dispatch(new MissionVO(15, 13, uiState.victoryView.GetColorCount(ColorId.Color3), true));
            missionDone.Dispatch(new MissionVO(15, 14, uiState.victoryView.GetColorCount(ColorId.Color4), true));
            missionDone.Dispatch(new MissionVO(15, 15, uiState.victoryView.GetColorCount(ColorId.Color5), true));
            missionDone.Dispatch(new MissionVO(15, 17, uiState.victoryView.GetTotalColorCount(), true));
            missionDone.Dispatch(new MissionVO(16, 10, uiState.victoryView.GetMaxColorCountByOneMove(ColorId.Color0), true));
            missionDone.Dispatch(new MissionVO(16, 11, uiState.victoryView.GetMaxColorCountByOneMove(ColorId.Color1), true));
            missionDone.Dispatch(new MissionVO(16, 12, uiState.victoryView.GetMaxColorCountByOneMove(ColorId.Color2), true));
            missionDone.Dispatch(new MissionVO(16, 13, uiState.victoryView.GetMaxColorCountByOneMove(ColorId.Color3), true));
            missionDone.Dispatch(new MissionVO(16, 14, uiState.victoryView.GetMaxColorCountByOneMove(ColorId.Color4), true));
            missionDone.Dispatch(new MissionVO(16, 15, uiState.victoryView.GetMaxColorCountByOneMove(ColorId.Color5), true));
            missionDone.Dispatch(new MissionVO(16, 17, uiState.victoryView.GetTotalMaxColorCountByOneMove(), true));
            // Passes the possibly overridden mini-level stars, so the panel delay follows what the
            // screen shows.
            ShowScoreRank(stars);
			RefreshNextGoal();
            view.Refresh();
            // Uses the shared objective arguments, filling each entry's display text before the
            // view builds its icons.
            OnRefreshGameUI(scoreAndObjectivesArgs.progress, scoreAndObjectivesArgs.completionPercentage);
            puzzleMissionDone.Dispatch();

            // When the serial-victory activity is on but its current period has ended, the confirm
            // dialog is configured first and opened 0.5 seconds later on the main thread. This
            // lets the victory screen finish appearing before the dialog opens.
            if (activity.serialVectory && !CheckSerialVicTime()) //限时连胜时间过
            {
                commonConfirmContext.Reset();
                commonConfirmContext.descLabel = localizationService.GetText("serial_vic_time_up");
                commonConfirmContext.titleLabel = "";
                commonConfirmContext.icon = "waitnewlevel";
                commonConfirmContext.state = CommonConfirmState.ConfirmState;
                Loom.QueueOnMainThread(() => {
                    managedViewEvent.Dispatch("!ShowCommonView");
                }, 0.5f);
            }
        }

        /// <summary>
        /// The badge appears only when the energy system is on, the level has a boss, and this win
        /// is the first clear of the newest unlocked level.
        /// </summary>
        private bool ShouldShowRefillBadge()
        {
            // The 1-based number of the current level equals maxLevelIndex when it is the newest
            // level, and isMaxLevelNew marks that it has not been won before.
            var isFirstTimePlayed = (levelList.currentLevelIndex + 1 == user.maxLevelIndex) && user.isMaxLevelNew;
            return settings.useEnergySystem && levelList.level.hasBoss &&   // it only appears on boss level
                    isFirstTimePlayed;                                     // When player plays it for first time
        }

        /// <summary>
        /// Shows the avatar that fought the level. Mini levels look it up by the current mini id,
        /// and all other levels by the user's current fight avatar.
        /// </summary>
        private void RefreshSumikkoAnimation()
        {
            if (LevelType.GetLevelType(levelList.currentLevelIndex) == LevelType.TypeID.Mini)
            {
                int curMiniID = user.miniLevelData.currentMiniID;
                ICharacterInfo curChar = avatar_dic.GetCharacterByMiniID(curMiniID);
                view.currentFightAvatar = curChar.GetAvatarType();
            }
            else
            {
                ICharacterInfo curChar = avatar_dic.GetCharacterByID(user.avatarData.currentFightAvatarID);
                view.currentFightAvatar = curChar.GetAvatarType();
            }
        }

        /// <summary>
        /// Calculates and grants all per-level rewards. First clears get the first-clear coins and
        /// energy, double-coin and multiplier bonuses, affection hearts, serial-victory boxes and
        /// the collect mission. Repeat clears can only earn repeat hearts. Every clear gets base
        /// coins, a best-avatar bonus, and a one-time main-line mail reward per level. doneAction
        /// runs after the server accepts the coin change.
        /// </summary>
        private void GetLevelAward(Action doneAction = null)
        {
            // The default rule for main levels; event levels and special event levels replace it
            // just below.
            bool isFirstTimePlayed = (levelList.currentLevelIndex + 1 == user.maxLevelIndex) && user.isMaxLevelNew;
            // 活动关奎和月有特殊性，不走以前的逻辑
            if (LevelType.IsEventLevel(levelList.currentLevelIndex))
            {
                if (activity.eventJumpLevel)
                {
                    // With event jumping, the first-clear flag comes from the UI state and is
                    // consumed here, so a second call for the same win sees false.
                    isFirstTimePlayed = uiState.victoryView.isNewLevel;
                    uiState.victoryView.isNewLevel = false;
                }
                else
                {
                    isFirstTimePlayed = user.isMaxLevelNew;
                }
            }
            else if (LevelType.IsEventSpecialLevel(levelList.currentLevelIndex))
            {
                isFirstTimePlayed = true;
            }

            // Levels without a config show zero rewards and return early. That skips every grant
            // below, including the coin sync and the main-line mail.
            ICustomLevel itemConfig = customLevelDic.GetItemByLevel(levelList.currentLevelIndex);
            if (itemConfig == null)
            {
                view.SetAward(0, 0, 0, 0, false, 0);
                return;
            }

            int coinAward = itemConfig.coin_award;
            int bestAward = 0;
            int firstAward = 0;
            int energyAward = isFirstTimePlayed ? itemConfig.energy_award : 0;
            int Add_Avatar_Heart = settings.sendAvatarAdd60;
            bool isFirstSendAvatar = false;
            bool isDoubleCoin = false;
            //5.17亲密度活动预存
            int currentLevelAvatar  = user.avatarData.currentFightAvatarID;
            // Avatar ids are grouped in blocks of CHARACTER_NUM_LIMIT, so dividing gives the group
            // that the best-character check compares.
            int currentLevelAvatarID = (currentLevelAvatar) / CharacterConstants.CHARACTER_NUM_LIMIT;
            int bestLevelAvatarID = (itemConfig.best_char <= 0) ? 0 : itemConfig.best_char / CharacterConstants.CHARACTER_NUM_LIMIT;

            if (isFirstTimePlayed)
            {
                firstAward = itemConfig.first_award;
                // The double applies when the level number falls in a configured range and the
                // activity has no avatar restriction (0), or the fight avatar's group matches it.
                if (IsLevelDoubleCoin(levelList.currentLevelIndex + 1))
                {
                    if(activity.coinDoubleAvatar == 0 || (activity.coinDoubleAvatar == (user.avatarData.currentFightAvatarID / CharacterConstants.CHARACTER_NUM_LIMIT)))
                    {
                        firstAward = firstAward * 2;
                        coinAward = coinAward * 2;
                        isDoubleCoin = true;
                    }
                }

                #region FU_41_VictoryCoinUnit10
                int originAward = coinAward;
                // The first-clear multiplier scales the base coins. The first-clear award is then
                // scaled by the same whole-number ratio. For example, a base of 10 raised to 30
                // triples the first-clear award too. When the value is unchanged, nothing else
                // happens.
                coinAward = FirstCoinMultiple.GetMultipleCoin(coinAward);
                if (originAward != coinAward)
                {
                    firstAward *= (coinAward / originAward);
                    
                    isDoubleCoin = true;
                }
                #endregion

                #region sendAvatarHeart

                // On a first clear of a main level during the heart activity, a level listed as
                // pending grants hearts once and is removed from the list. Indices from 360 upward
                // use the larger amount from settings.
                if (activity.sendHeartActivity && LevelType.IsMainLevel(levelList.currentLevelIndex + 1))
                {
                    if (user.listSendAvatarNewLevel.Contains(levelList.currentLevelIndex + 1))
                    {
                        if (levelList.currentLevelIndex >= 360) //5.17亲密度活动预存
                        {
                            Add_Avatar_Heart = settings.sendAvatarAdd360;
                        }
                        user.avatarHeart += Add_Avatar_Heart;
                        user.listSendAvatarNewLevel.Remove(levelList.currentLevelIndex + 1);
                        isFirstSendAvatar = true;
                        var tempDict = new Dictionary<string, string>();
                        tempDict["type"] = "send_avatar_unlocklevel";
                        tempDict["amount"] = "" + 1;
                        tempDict["level"] = "" + (levelList.currentLevelIndex + 1);
                        pitaya.pushLog(tempDict);
					}

                    // Reaching the event-gacha unlock level queues the next four level numbers
                    // after the current maximum as pending heart levels.
                    if (levelList.currentLevelIndex + 1 == unlockConfigList.GetUnlockLevel(UnlockEntryType.EventGacha))
                    {
                        int tempMax = 0;
                        for (int i = 0; i < 4; ++i)
                        {
                            tempMax = user.maxLevelIndex + i;
                            user.listSendAvatarNewLevel.Add(tempMax + 1);
                        }
                    }

                }
                string uid = "";
                if (activity.serialVectory)
                {
                    // Applies only when the serial-victory activity is on and this level number is
                    // inside the configured range; otherwise the serial panel is hidden.
                    if (GetSerialVectoryStatus(levelList.currentLevelIndex + 1))
                    {
                        PitayaUserIDData userIDData = pitaya.GetPitayaUserIDData();
                        if (userIDData != null && !String.IsNullOrEmpty(userIDData.user_id))
                        {
                            uid = userIDData.user_id;
                        }

                        // The streak count lives in the shared UI state and is copied to the user,
                        // so both hold the same value before the box lookup.
                        ModelInstance.Instance.uIState.serialVicCount += 1;
                        user.serialVectoryCount = ModelInstance.Instance.uIState.serialVicCount;
                        int boxId = serialVictoryRewardConfigList.GetBoxId(user.serialVectoryCount);
                        bool haveTenRateBox = false;
                        bool haveFiftyRateBox = false;
                        List<string> getAwardRateList = new List<string>();
                        Stack<SerialVictoryBoxItemConfig> rewardStack = new Stack<SerialVictoryBoxItemConfig>();
                        Dictionary<string, int> mailGetDic = new Dictionary<string, int>();
                        Dictionary<string, int> mailStorageDic = new Dictionary<string, int>();
                        Dictionary<SerialVictoryBoxItemConfig, int> conterDic = new Dictionary<SerialVictoryBoxItemConfig, int>();
                        // A box id of 0 or less gives no box. The gold-box flags then stay false,
                        // but the buff icons below are still read from the streak config.
                        if (boxId > 0)
                        {
                            haveTenRateBox = serialVictoryBoxConfigList.IsGoldBox(boxId, 2);
                            haveFiftyRateBox = serialVictoryBoxConfigList.IsGoldBox(boxId, 1);
                            int boxCount = serialVictoryRewardConfigList.GetBoxCount(user.serialVectoryCount);
                            List<SerialVictoryBoxItemConfig> boxItemConfigs = serialVictoryBoxConfigList.GetConfigListByBoxId(boxId);
                            // Draws boxCount random items. After each draw, any item whose draw
                            // count has reached its CountLimit is removed from the candidate list,
                            // so later draws cannot pick it again. For example, an item with a
                            // limit of 1 can appear at most once per box.
                            for (int i = 0; i < boxCount; i++)
                            {
                                var boxItem = serialVictoryBoxConfigList.GetRandomItem(boxItemConfigs);
                                if (conterDic.ContainsKey(boxItem)) { conterDic[boxItem] += 1; }
                                else { conterDic.Add(boxItem, 1); }
                                foreach (var kvp in conterDic)
                                {
                                    if (kvp.Key.CountLimit <= kvp.Value && boxItemConfigs.Contains(kvp.Key))
                                    {
                                        boxItemConfigs.Remove(kvp.Key);
                                    }
                                }
                                //奖励品
                                if (!rewardStack.Contains(boxItem)) { rewardStack.Push(boxItem); }
                                LocalMailData mailData = mailDic.GetMailByID(boxItem.mailId);
                                IReward reward = rewardDic.GetItemByID(mailData.reward_id);
                                // Infinite-heart rewards take effect at once by extending the
                                // user's infinite-heart end time. They are therefore left out of
                                // the mail grouping below.
                                if (RewardHelper.IsInfiniteHeart(reward.type))
                                {
                                    int infiniteMinutes = ModelInstance.Instance.infiniteItemList.GetInfiniteHeartMinutes(reward.type);
                                    user.AddInfiniteHeartEndDateTime(infiniteMinutes);
                                }

                                //图标+数量
                                if (!mailGetDic.ContainsKey(reward.icon))
                                {
                                    mailGetDic.Add(reward.icon, boxItem.itemNum);
                                }
                                else
                                    mailGetDic[reward.icon] += boxItem.itemNum;
                                //邮件暂存
                                if (!RewardHelper.IsInfiniteHeart(reward.type))
                                {
                                    if (!mailStorageDic.ContainsKey(boxItem.mailId))
                                    {
                                        mailStorageDic.Add(boxItem.mailId, boxItem.itemNum);
                                    }
                                    else
                                        mailStorageDic[boxItem.mailId] += boxItem.itemNum;
                                }
                            }
                            //邮件发放
                            foreach (var kvp in mailStorageDic)
                            {
                                user.AddLocalMail(kvp.Key, kvp.Value);
                            }
                        }
                        SerialVictoryRewardItemConfig curSerialVicConfig = serialVictoryRewardConfigList.GetItemConfig(user.serialVectoryCount);
                        //BUff
                        foreach (int buffId in curSerialVicConfig.buffId)
                        {
                            IBuff curBuff = buffDic.getBuffById(buffId);
                            getAwardRateList.Add(curBuff.icon);
                        }

                        // The second argument tells the view whether the streak is below 6, and
                        // the third whether the box is either gold kind.
                        view.SetSerialState(user.serialVectoryCount, user.serialVectoryCount < 6, haveTenRateBox || haveFiftyRateBox, haveTenRateBox,
                            rewardStack, mailGetDic, getAwardRateList);

                        //日志
                        Dictionary<string, string> curDict = new Dictionary<string, string>();
                        curDict["type"] = "serial_victory_count";
                        curDict["level"] = "" + (levelList.currentLevelIndex + 1);
                        curDict["count"] = "" + user.serialVectoryCount;
                        curDict["user_id"] = uid;
                        pitaya.pushLog(curDict);

                        //对连胜章节 重置vic连胜计数
                        if (user.serialVectoryCount == 6)
                        {
                            user.serialVectoryCount = 0;
                        }
                    }
                    else
                    {
                        view.HideSerialVic();
                    }
                }
                else
                {
                    view.HideSerialVic();
                }

                // Triggers the collect mission only for a level inside a configured range, and
                // only once the player's max level has reached the activity minimum. The activity
                // flag is then switched off if its time window has passed.
                if (activity.totalCollect && IsLevelInCollectRange(levelList.currentLevelIndex + 1) && user.maxLevelIndex >= activity.totalCollectMinLevelId)
                {
                    totalCollectMissionDoneSignal.Dispatch();
                    bool status = CheckTotalCollectTime();
                    activity.totalCollect = status;
                }
                
                // Reports the player's max level for main levels. Indices of 10000 and above are
                // shifted down by 9040 first, the same display offset DoShow uses. Any failure is
                // logged as a warning.
                if(LevelType.IsMainLevel(ModelInstance.Instance.levelListService.currentLevelIndex)){
                    try
                    {
                        int levelidx = ModelInstance.Instance.user.maxLevelIndex;
                        if (levelidx >= 10000 ) levelidx -= 9040;
                        PitayaData.SetLevel(levelidx);
                    }
                    catch (Exception e)     // 捕获异常
                    {
                        Log.Warning("Failed to SetLevel PitayaData : " + e.Message);
                    }
                }

                #endregion
            }
            else
            {
                // Repeat clears still switch the collect activity off once its time window has
                // ended, but they never trigger the mission.
                if (activity.totalCollect)
                {
                    bool status = CheckTotalCollectTime();
                    activity.totalCollect = status;
                }
                view.HideSerialVic();
                #region sendAvatarHeart repeatLevel

                // Repeat-clear hearts apply to levels listed in the love-reward config for the
                // current activity round. Each level number is recorded per round, so it pays out
                // at most once per round. Level numbers up to 360 use the smaller repeat amount.
                if (activity.sendHeartActivity && LevelType.IsMainLevel(levelList.currentLevelIndex + 1))
                {
                    ILoveRewardConfig curConfig;
                    loveRewardConfigList.DicLoveRewardConfig.TryGetValue(activity.sendHeartMainLevelNum, out curConfig);
                    if (curConfig != null && curConfig.level_ids.Contains(levelList.currentLevelIndex + 1))
                    {
                        if (user.dicSendAvatarMainLineLevel.ContainsKey(activity.sendHeartMainLevelNum))
                        {
                            if (!user.dicSendAvatarMainLineLevel[activity.sendHeartMainLevelNum].Contains(levelList.currentLevelIndex + 1))
                            {
                                isFirstSendAvatar = true;
                                if (levelList.currentLevelIndex + 1 <= 360) //5.17亲密度活动预存
                                {
                                    Add_Avatar_Heart = settings.sendAvatarAdd60repeat;
                                }
                                else
                                {
                                    Add_Avatar_Heart = settings.sendAvatarAdd360repeat;
                                }
                                user.avatarHeart += Add_Avatar_Heart;
                                user.dicSendAvatarMainLineLevel[activity.sendHeartMainLevelNum].Add(levelList.currentLevelIndex + 1);
                            }
                        }
                        else
                        {
                            isFirstSendAvatar = true;
                            if (levelList.currentLevelIndex + 1 <= 360) //5.17亲密度活动预存
                            {
                                Add_Avatar_Heart = settings.sendAvatarAdd60repeat;
                            }
                            else
                            {
                                Add_Avatar_Heart = settings.sendAvatarAdd360repeat;
                            }
                            user.avatarHeart += Add_Avatar_Heart;
                            user.dicSendAvatarMainLineLevel[activity.sendHeartMainLevelNum] = new List<int>();
                            user.dicSendAvatarMainLineLevel[activity.sendHeartMainLevelNum].Add(levelList.currentLevelIndex + 1);
                        }
                        // Logs every listed repeat clear, even one that paid nothing because it
                        // was already recorded.
                        var tempDict = new Dictionary<string, string>();
                        tempDict["type"] = "send_avatar_repeatlevel";
                        tempDict["amount"] = "" + 1;
                        tempDict["level"] = "" + (levelList.currentLevelIndex + 1);
                        pitaya.pushLog(tempDict);
                    }
                }

                #endregion
            }
            view.SetCoinDouble(isDoubleCoin);

            // A best_char of 0 means any avatar earns the best award; otherwise the fight avatar's
            // group must match.
            if (itemConfig.best_char == 0 || currentLevelAvatarID == bestLevelAvatarID)
            {
                bestAward = itemConfig.best_award;
            }

            // Energy is added only on a first clear, because energyAward is 0 otherwise.
            user.energy += energyAward;
            view.SetAward(coinAward + firstAward, bestAward, energyAward, bestLevelAvatarID, isFirstSendAvatar, Add_Avatar_Heart);

            missionDone.Dispatch(new MissionVO(7, user.avatarData.GetAvatarType(currentLevelAvatar), 1, false));


            #region FU_43_GoodFeel
            // Sends the coin change to the server through HandleCoin. The optional doneAction runs
            // only inside the completion callback, so a caller can wait for the sync.
            pitaya.syncEcnomicLaw(user.HandleCoin(0, coinAward + firstAward, bestAward, "", 0L), "Vict" + (levelList.currentLevelIndex + 1),
                (json) =>
                {
                    if (doneAction != null)
                    {
                        doneAction();
                    }
                });

            var levelIndex = levelList.currentLevelIndex + 1;
            // The main-line reward is mailed once per level number. The level is recorded in
            // dicMainLineLevelRewarded before the mail is added, and the user is saved at once.
            if (mainLineRewardConfigList.DicMainLineRewardConfig.ContainsKey(levelIndex)
                && !user.dicMainLineLevelRewarded.ContainsKey(levelIndex))
            {
                var mainLineRewardConfig = mainLineRewardConfigList.GetConfigByLevel(levelIndex);
                if (mainLineRewardConfig != null)
                {
                    user.dicMainLineLevelRewarded.Add(levelIndex, mainLineRewardConfig.mid);
                    user.AddLocalMail(mainLineRewardConfig.mid);
                    saveUser.Dispatch(true);
                }
            }
            #endregion

        }

        /// <summary>
        /// True until the server's current date passes the end date of the active serial-victory
        /// period.
        /// </summary>
        bool CheckSerialVicTime()
        {
            bool status = true;
            if (pitaya.nowDate > serialVictoryPiciConfigList.CurrentConfig(activity.serialVectoryControlId).end_date)
            {
                status = false;
            }
            return status;
        }

        /// <summary>
        /// False when there is no config for the control id. Otherwise only the first entry's end
        /// date is compared with the server date.
        /// </summary>
        bool CheckTotalCollectTime()
        {
            bool status = true;
            List<TotalCollectItemConfig> list = totalCollectActivityConfigList.GetConfigByControlId(activity.totalCollectControlId);
            if (list.Count == 0) return false;
            if (pitaya.nowDate > list[0].end_date)
            {
                status = false;
            }
            return status;
        }

        /// <summary>
        /// 活动触发等级范围
        /// </summary>
        /// <param name="levelNum"></param>
        /// <returns></returns>
        bool IsLevelInCollectRange(int levelNum)
        {
            bool haveRange = false;
            foreach (var pair in activity.TotalCollectLevelPairs)
            {
                if (levelNum >= pair.Key && levelNum <= pair.Value)
                {
                    haveRange = true;
                    break;
                }
            }
            return haveRange;
        }

        /// <summary>
        /// Same inclusive range check as IsLevelInCollectRange, but over the double-coin ranges.
        /// </summary>
        bool IsLevelDoubleCoin(int levelNum)
        {
            bool haveRange = false;
            foreach (var pair in activity.CoinDoubleLevelPairs)
            {
                if (levelNum >= pair.Key && levelNum <= pair.Value)
                {
                    haveRange = true;
                    break;
                }
            }
            return haveRange;
        }

        /// <summary>
        /// Sets the award layout for the level type. On levels of the active event shop, each
        /// victory earns one currency per star. It also hands out treasure-box rewards on treasure
        /// levels.
        /// </summary>
        private void SetEventAward()
        {
            LevelType.TypeID levelType = LevelType.GetLevelType(levelList.currentLevelIndex);

            view.SetAwardType(levelType);
            if (activity.eventShopEventID > 0 && levelType == LevelType.TypeID.Activity && activity.currentEventMapId == activity.eventShopEventID)
            {
                int baseNum = uiState.victoryView.totalStars;
                int hasNum = uiState.victoryView.eventCurreyCount;
                // The amount earned equals the stars. For example, 12 held and 3 stars show 12, 3
                // and 15, and 15 is then passed on to the event currency and drop-time records.
                int getNum = baseNum;   //每局计算数量
                int totaValue = hasNum + getNum;
                string unitStr = localizationService.GetText("shop_number");

                string currencyIcon = "";
                List<IEventShopItem> itemList = eventShopItemList.GetItemsByEventID(activity.eventShopEventID, activity.eventShopEventnum);
                // With no shop items for the event, the currency icon stays an empty string.
                if (itemList.Count > 0)
                {
                    currencyIcon = itemList[0].currencyIcon;
                }
                view.SetEventAward(hasNum + unitStr,
                    getNum + unitStr,
                    (totaValue) + unitStr, currencyIcon);


                // save 5.20
                user.eventShopData.AddEventCurrency(activity.eventShopEventID, totaValue);
                user.AddEventDropTimes(activity.currentEventMapId, totaValue);
            }
            else if (levelType == LevelType.TypeID.Treasure)
            {
                RefreshTreasureLevelAward();
            }
        }
        
        /// <summary>
        /// Marks the unlock state as moving to the next level and logs the funnel event before
        /// advancing with auto-start on.
        /// </summary>
        void StartNextLevel()
        {
            uiState.unlockLevel.state = UIState.UnlockLevel.NEXT_LEVEL;
            audioService.Play(AudioId.NeutralButton,true);
            int eventId = (levelList.currentLevelIndex + 1) * 100 + 50;
            trackFunnel.Dispatch (eventId, "pushed Go to Next of level   " + (levelList.currentLevelIndex +1));
            AdvanceToNextLevel(true);
        }

        /// <summary>
        /// Closes the unlock state. Levels opened from the level editor return to the editor.
        /// Special event and serial levels go back to their own maps, and everything else advances
        /// without auto-starting.
        /// </summary>
        void Quit()
        {
            uiState.unlockLevel.state = UIState.UnlockLevel.CLOSE;
            audioService.Play(AudioId.NeutralButton,true);

            // A level played from the level editor goes back to the editor.
            if (EditorLoader.isActive)
            {
                goBackToEditor.Dispatch();
                return;
            }

            if (LevelType.IsEventSpecialLevel(levelList.currentLevelIndex))
            {
                managedViewEvent.Dispatch("!ShowEventWorldMap");
            }
            else if (LevelType.IsSerialLevel(levelList.currentLevelIndex))
            {
                managedViewEvent.Dispatch("!ShowSerialLevel");
            }
            else
            {
                AdvanceToNextLevel(false);
            }
        }

        /// <summary>
        /// Replays the same level. The new-max flag is cleared so the replay's victory is treated
        /// as a repeat.
        /// </summary>
        void Restart()
        {
            audioService.Play(AudioId.NeutralButton,true);
            updateAppUI.Dispatch();
            restartLevel.Dispatch("");
            user.isMaxLevelNew = false;
        }

        void PlayVictorySound()
        {
            audioService.Play(AudioId.LevelWon,true);
        }

        void PlayStarAudio(int num)
        {
            var id = _starSounds [num];
            audioService.Play(id,true);
        }

        /// <summary>
        /// Sets HaveCornerAnim when the following level is an event level that has a corner
        /// animation, but only if user.newLevelIndex is above 0.
        /// </summary>
        void CheckHaveCornerAnim()
        {
            int nextLevel = levelList.currentLevelIndex + 1;
            if (LevelType.IsEventLevel(nextLevel) && user.newLevelIndex > 0)
            {
                if (ModelInstance.Instance.cornerAnimationList.GetCornerAnimByLevel(nextLevel) != null)
                {
                    HaveCornerAnim = true;
                }
            }
        }

        /// <summary>
        /// Removes the finished game, then decides where to go next. autoStartNextLevel is true
        /// from the next button and false from quit. Event levels go through the world-map state,
        /// treasure and long-challenge levels return to their maps, and main levels move the level
        /// index forward.
        /// </summary>
        void AdvanceToNextLevel(bool autoStartNextLevel)
        {

            removeGame.Dispatch();
            int nextLevel = levelList.currentLevelIndex + 1;
            // Index 960 moves to 10000, the start of the index range that DoShow shifts for
            // display.
            if (nextLevel == 960) // 从十一章传送到十章
            {
                nextLevel = 10000;
            }
            // Every path through this branch records the target level and whether to auto-start it
            // in the world-map state. Only a level with a corner animation is marked as a new
            // unlock and returns early to the event map.
            if (LevelType.IsEventLevel(nextLevel))
            {
                if (user.newLevelIndex > 0)
                {
                    if (ModelInstance.Instance.cornerAnimationList.GetCornerAnimByLevel(nextLevel) != null)
                    {
                        uiState.worldMap.autoStartNextLevel = autoStartNextLevel;
                        uiState.worldMap.autoNextLevel = nextLevel;
                        uiState.worldMap.unlockNewLevel = true;
                        HaveCornerAnim = false;
                        managedViewEvent.Dispatch("!ShowEventWorldMap");
                        return;
                    }
                    else
                    {
                        uiState.worldMap.autoStartNextLevel = autoStartNextLevel;
                        uiState.worldMap.autoNextLevel = nextLevel;
                        uiState.worldMap.unlockNewLevel = false;
                        HaveCornerAnim = false;
                    }
                }
                else
                {
                    uiState.worldMap.autoStartNextLevel = autoStartNextLevel;
                    uiState.worldMap.autoNextLevel = nextLevel;
                    uiState.worldMap.unlockNewLevel = false;
                    HaveCornerAnim = false;
                }

                // On the first clear past the last event level, the map is stored as cleared and
                // the event map is shown. Auto-start runs the next event level directly only while
                // it is still inside the event area.
                if (isFirstEventClear && nextLevel > LevelType.EVENT_AREAR_MAX_LEVEL)
                {
                    PlayerPrefs.SetInt("FirstEventClear" + activity.currentEventMapId, 1);
                    PlayerPrefs.Save();
                    managedViewEvent.Dispatch("!ShowEventWorldMap");
                }
                else if (autoStartNextLevel && nextLevel <= LevelType.EVENT_AREAR_MAX_LEVEL)
                {
                    levelList.currentLevelIndex = nextLevel;
                    managedViewEvent.Dispatch("!RestartCleanup");
                    managedViewEvent.Dispatch("!StartEventLevel");
                }
                else
                {
                    managedViewEvent.Dispatch("!ShowEventWorldMap");
                }
            }
            else if (LevelType.IsTreasureLevel(levelList.currentLevelIndex))
            {
                if (levelList.isInEventMap)
                {
                    managedViewEvent.Dispatch("!ShowEventWorldMap");
                }
                else
                {
                    managedViewEvent.Dispatch("!Quit");
                }
            }
            else if (LevelType.IsLongChallengeLevel(levelList.currentLevelIndex))
            {
                // Outside the event map a long-challenge level dispatches nothing here.
                if (levelList.isInEventMap)
                {
                    managedViewEvent.Dispatch("!ShowEventWorldMap");
                }
            }
            else
            {
                // Main levels move the shared index first and announce the change, so listeners
                // and the checks below see the new level.
                levelList.currentLevelIndex = nextLevel;
                currentLevelIndexChanged.Dispatch();
                // Computed after the index moved, so it compares the new index with maxLevelIndex.
                // This is the same first-clear test RefreshView used, shifted by one.
                bool isFirstTimePlayed = (levelList.currentLevelIndex == user.maxLevelIndex) && user.isMaxLevelNew;
                // Past the last level, the player quits to the map with retryLevel set to the
                // maximum.
                if (nextLevel >= settings.maxLevel)
                {
                    uiState.worldMap.unlockNewLevel = isFirstTimePlayed;
                    uiState.worldMap.autoStartNextLevel = false;
                    uiState.worldMap.retryLevel = settings.maxLevel;
                    managedViewEvent.Dispatch("!Quit");
                } 
                else if (isFirstTimePlayed) // For new level
                {
                    user.isMaxLevelNew = false;
                    uiState.worldMap.autoStartNextLevel = autoStartNextLevel;
                    uiState.worldMap.retryLevel = nextLevel;
                    uiState.worldMap.unlockNewLevel = isFirstTimePlayed;
                    managedViewEvent.Dispatch("!AdvanceAvatar");
                    CheckHotUpdate();
                    CheckOpenEvaluateView();
                }
                else if (autoStartNextLevel)
                {
                    HandleNextLevel();
                }
                else
                {
                    managedViewEvent.Dispatch ("!Quit");
                }
            }
        }

        /// <summary>
        /// Shows a download prompt only when the player's max level equals the configured
        /// hot-update level. Cancelling stores -1 and quits the app; confirming stores 1 and loads
        /// the Restart scene.
        /// </summary>
        void CheckHotUpdate()
        {

            if (user.maxLevelIndex != settings.hotUpdateLevel)
                return;

            commonConfirmContext.Reset();
            commonConfirmContext.btnLabel = localizationService.GetText("common_confirm");
            commonConfirmContext.cancleBtnLabel = localizationService.GetText("windows_pause_giveup");
            commonConfirmContext.descLabel = localizationService.GetText("hotupdate_download");
            commonConfirmContext.titleLabel = "";
            commonConfirmContext.cancleCallBack = (() =>
            {
                PlayerPrefs.SetInt("skipHotUpdateTip", -1);
                Application.Quit();
            });
            commonConfirmContext.callback = (() =>
            {
                PlayerPrefs.SetInt("skipHotUpdateTip", 1);
                SceneManager.LoadScene("Restart");
            });
            commonConfirmContext.state = CommonConfirmState.ConfirmWithCancle;
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        /// <summary>
        /// Offers the review prompt at most once. It uses the index that AdvanceToNextLevel has
        /// already moved forward, which matches the +1 lookup in RefreshView.
        /// </summary>
        void CheckOpenEvaluateView()
        {
            if (user.haveOpenedEvaluateView)
            {
                return;
            }
            int levelIndex = ModelInstance.Instance.levelListService.currentLevelIndex;
            ISettings settingsService = ModelInstance.Instance.settings;
            if (settingsService.evaluateLevel.Contains(levelIndex))
            {
                commonConfirmContext.Reset();
                commonConfirmContext.btnLabel = localizationService.GetText("evaluate_confirm"); 
                commonConfirmContext.cancleBtnLabel = localizationService.GetText("evaluate_nexttime");
                commonConfirmContext.descLabel = localizationService.GetText("evaluate_describe");
                commonConfirmContext.titleLabel = "";
                // Declining only logs the choice, so the prompt can appear again at another listed
                // level.
                commonConfirmContext.cancleCallBack = (() =>
                {
                    TorreDor.Log.Info("evaluate cancelled...");
                    try
                    {
                        var tempDict = new Dictionary<string, string>();
                        tempDict["type"] = "evaluate";
                        tempDict["evaluate_item"] = "false";
                        ModelInstance.Instance.pitayaService.pushLog(tempDict);
                    }
                    catch (Exception e)          // 捕获异常
                    {
                        Debug.LogError("diamond package shop log error");
                    }
                });
                // Accepting opens the Android review URL, logs the choice, then sets
                // haveOpenedEvaluateView and saves, which stops later prompts.
                commonConfirmContext.callback =  () =>
                {
                    TorreDor.Log.Info("open android evaluate url="+settingsService.evaluateUrlAndroid);
                    Application.OpenURL(settingsService.evaluateUrlAndroid);

                    try
                    {
                        var tempDict = new Dictionary<string, string>();
                        tempDict["type"] = "evaluate";
                        tempDict["evaluate_item"] = "true";
                        ModelInstance.Instance.pitayaService.pushLog(tempDict);
                    }
                    catch (Exception e)          // 捕获异常
                    {
                        Debug.LogError("diamond package shop log error");
                    }

                    ModelInstance.Instance.user.haveOpenedEvaluateView = true;
                    ModelInstance.Instance.saveUser.Dispatch(false);
                };
                commonConfirmContext.state = CommonConfirmState.OpenURLConfirmWithCancle;
                managedViewEvent.Dispatch("!ShowCommonView");
            }
        }

        /// <summary>
        /// Starts the level after the current index, in the class's usual +1 level numbering. A
        /// level with an unlock config is started only if the user's unlocked level reaches it;
        /// otherwise the unlock screen opens and the UI mask is released 1 second later. Always
        /// returns true.
        /// </summary>
        private bool HandleNextLevel()
        {
            int tNextLevel = levelList.currentLevelIndex + 1;
            if (levelUnlockList.GetLevelUnlockConfig(tNextLevel) != null)
            {
                if (user.max_lock_level >= tNextLevel)
                {
                    user.currentMapStartLevel = levelList.currentLevelIndex;
                    managedViewEvent.Dispatch("!RestartCleanup");
                    managedViewEvent.Dispatch("!Restart");

                }
                else
                {
                    uiState.unlockLevel.currentUnlockLevel = levelList.currentLevelIndex + 1;
                    managedViewEvent.Dispatch("!RestartUnlock");
                    Loom.QueueOnMainThread(() => {
                        NGUIMask.CurrentInstance.UnlockUI();
                    }, 1f );
                }
            }
            else
            {
                user.currentMapStartLevel = levelList.currentLevelIndex;
                managedViewEvent.Dispatch("!RestartCleanup");
                managedViewEvent.Dispatch("!Restart");

            }
            return true;
        }

        /// <summary>
        /// Sends a next-button funnel event for early levels only. For example, index 5 gives event
        /// name level5_next_button and id (5 + 1) * 20 - 1 = 119.
        /// </summary>
        public void TrackFunnel()
        {
            if (levelList.currentLevelIndex - 1 <= TrackingConstants.TRACKING_FUNNEL_LEVEL_MAX )
            {
                int newEvent = levelList.currentLevelIndex -1 + 1;
                int eventId = (newEvent + 1) * 20 - 1;
                string eventString = "level" + newEvent + "_next_button";
                trackFunnel.Dispatch (eventId, eventString);
            }
        }

        /// <summary>
        /// Adds up every main and event level star and sends them with the profile to the server.
        /// An empty user name is replaced by the localized default first. The same total is
        /// reported to missions as a cumulative value.
        /// </summary>
        private void syncUserStars(int current_level, int level_stars, int level_score)
        {
            var tempList = user.levelStars;
            int totalStar = 0;
            foreach (int star in tempList)
            {
                totalStar += star;
            }
            foreach (int star in user.eventLevelStars)
            {
                totalStar += star;
            }
            if (String.IsNullOrEmpty(user.userName))
            {
                user.userName = localizationService.GetText("common_new_defaultname");
            }
            pitaya.syncPlayerData(user.userName, user.avatar,
                totalStar,
                user.levelStars.Count,
                current_level,
                level_stars,
                level_score,
                user.recieve_heart,
                user.eventLevelScores.Count,
                user.currentBanner);
            missionDone.Dispatch(new MissionVO(2, 0, totalStar, true));

        }

        /// <summary>
        /// For a mini level whose chain has three or more scores, shows the mini result instead of
        /// closing. Both events carry the screen id set in DoShow.
        /// </summary>
        void OnMiniQuit()
        {
            uiState.unlockLevel.state = UIState.UnlockLevel.CLOSE;
            audioService.Play(AudioId.NeutralButton,true);
            //miniLevel结束Dispatch高分榜
            if (LevelType.GetLevelType(levelList.currentLevelIndex) == LevelType.TypeID.Mini)
            {
                int curMiniID = user.miniLevelData.currentMiniID;
                if (curMiniID > 0)
                {
                    IMiniChar miniChar = miniCharDic.getMiniCharByID(curMiniID);
                    List<int> connectLevel = user.miniLevelData.GetLevelScoresByID(curMiniID);
                    if (connectLevel.Count >= 3)
                    {
                        managedViewEvent.Dispatch(_screenId + "!ShowMiniResult");
                        return;
                    }
                }
            }
            managedViewEvent.Dispatch(_screenId + "!Cancel");
        }

        /// <summary>
        /// Writes collected/target into each objective, for example 7/10, before the view builds
        /// its icons.
        /// </summary>
        void OnRefreshGameUI(IList<ObjectiveProgress> progress, float completionPercentage)
        {
            foreach (ObjectiveProgress p in progress)
            {
                p.displayText = string.Format("{0}/{1}", p.collected, p.target);
            }
            view.InitIcons(progress);
        }

        void RefreshLevelProgress()
        {
            List<int> levelScoreStates = GetLevelScoreState(user.miniLevelData.GetLevelScoresByID(user.miniLevelData.currentMiniID));
            view.SetMiniLevelsProgress(levelScoreStates);
        }

        /// <summary>
        /// Maps the number of played mini levels to three slots: 1 for played, 0 for the next one,
        /// -1 for later ones. For example, one score gives [1, 0, -1], and three or more give [1,
        /// 1, 1].
        /// </summary>
        private List<int> GetLevelScoreState(List<int> miniLevelScore)
        {
            List<int> results = new List<int>();
            for (int i = 0; i < 3; ++i)
            {
                int result = -1;
                if (i < miniLevelScore.Count)
                {
                    result = 1;
                }
                else if (i == miniLevelScore.Count)
                {
                    result = 0;
                }
                else
                {
                    result = -1;
                }
                results.Add(result);
            }
            return results;
        }


        /// <summary>
        /// Shows the progress toward the next unlockable corner after a first clear, and the next
        /// avatar not yet owned. Event levels show neither. Corners use keys below 13000 and skip
        /// keys between 2000 and 10000.
        /// </summary>
        void RefreshNextGoal()
        {
            if (LevelType.IsEventLevel(levelList.currentLevelIndex))
            {
                return;
            }
            int min = 0;
            int max = 1;
            int pitayaUnlockLevel = user.maxLevelIndex;
            IDictionary<int, IUnlockConfig> corner_dic = unlockConfigList.unlockCornerDic;
            IDictionary<int, IUnlockConfig> avatar_dic = unlockConfigList.unlockAvatarDic;
            bool isFirstTimePlayed = (levelList.currentLevelIndex + 1 == user.maxLevelIndex) && user.isMaxLevelNew;
            if (isFirstTimePlayed)
            {
                // Walks the corners in the dictionary's order. Keys at or below the player's level
                // become the new lower bound. For example, at level 50 with keys 30 then 80, it
                // shows 30 levels to go and a progress of (50 - 30) / (80 - 30) = 0.4.
                foreach (KeyValuePair<int, IUnlockConfig> pair in corner_dic)
                {
                    max = pair.Key;
                    if (max < 13000)
                    {
                        if (max > 2000 && max < 10000)
                            continue;
                        if (max > pitayaUnlockLevel)
                        {
                            // At max level 960 the target key is shifted down by 9040 before the
                            // distance and progress are computed.
                            if (pitayaUnlockLevel == 960)
                            {
                                max -= 9040;
                            }
                            view.SetNextCorner(pair.Value.pic, localizationService.GetText(pair.Value.desc, max - pitayaUnlockLevel), (float)(pitayaUnlockLevel - min) / (max - min), true);
                            break;
                        }
                        else
                            min = max;
                    }
                }
            }
            else
            {
                view.SetNextCorner("", "", 0, false);
            }
            // Shows the first avatar in the dictionary that unlocks above the player's level and
            // is not owned yet, then stops. If none qualifies, the view is left unchanged.
            foreach (KeyValuePair<int, IUnlockConfig> pair in avatar_dic)
            {
                max = pair.Key;
                if (max > pitayaUnlockLevel && !IsGetAvatar(pair.Value.id))
                {
                    view.SetNextAvatar(pair.Value.pic, localizationService.GetText(pair.Value.desc, max));
                    return;
                }
            }
        }

        /// <summary>
        /// Only ids 301, 302 and 303 map to an ownership check; every other id counts as not owned.
        /// </summary>
        private bool IsGetAvatar(int id)
        {
            if (id == 301)
            {
                return user.avatarData.IsGotWithAvatarType(CharacterConstants.CHARACTER_TYPE_ID_PIG);
            }
            else if (id == 302)
            {
                return user.avatarData.IsGotWithAvatarType(CharacterConstants.CHARACTER_TYPE_ID_BEAR);
            }
            else if (id == 303)
            {
                return user.avatarData.IsGotWithAvatarType(CharacterConstants.CHARACTER_TYPE_ID_CAT);
            }
            return false;
        }


        /// <summary>
        /// False whenever the activity is off; otherwise it asks the period config whether the
        /// level number is in range.
        /// </summary>
        bool GetSerialVectoryStatus(int levelNum)
        {
            bool serialVicStatus = false;

            if (activity.serialVectory)
            {
                serialVicStatus =serialVictoryPiciConfigList.IsInLevelRange(activity.serialVectoryControlId ,levelNum);
            }
            return serialVicStatus;
        }

        /// <summary>
        /// Both preview buttons do nothing when the serial activity is off; otherwise they open
        /// their panel with the screen-id prefix.
        /// </summary>
        void OnSerialRePre()
        {
            if (!activity.serialVectory) return;
            audioService.Play(AudioId.NeutralButtonReal, true);
            managedViewEvent.Dispatch(_screenId + "!ShowSerialVicRePre");
        }

        void OnSerialBoxPre()
        {
            if (!activity.serialVectory) return;
            audioService.Play(AudioId.NeutralButtonReal, true);
            managedViewEvent.Dispatch(_screenId + "!ShowSerialVicBoxPre");
        }

        #endregion

        [Inject] public ITreasureBoxList treasureBoxList { get; set; }
        [Inject] public IRewardDic rewardDic { get; set; }
        [Inject] public IRewardHelper rewardHelper { get; set; }

        /// <summary>
        /// Grants treasure-level boxes. The base box is rolled once, and that reward is added
        /// treasureRewardUpRatio times, with a minimum of 1. Advanced boxes from the victory state
        /// are handled in ascending id order and rolled once per copy for each multiplier pass.
        /// </summary>
        public void RefreshTreasureLevelAward()
        {
            int boxId = TreasureBoxConstants.GetBaseBoxID(levels.currentLevelIndex);
            var rewards = user.GetTreasureBoxRewards(boxId);
            // Past rewards for the box are passed into the roll, and each roll is recorded with
            // SetTreasureBoxReward, so later rolls can take earlier results into account.
            ITreasureBox box = treasureBoxList.GetTreasure(boxId, rewards);
            user.SetTreasureBoxReward(boxId, box.rewardId, 1);
            IReward reward = rewardDic.GetItemByID(box.rewardId);


            ITreasureBox ta;
            int boxCounts = ModelInstance.Instance.acitivtyConfigService.treasureRewardUpRatio;
            if (boxCounts < 1)
                boxCounts = 1;
            for (int i = 0; i < boxCounts; ++i)
            {
                // 添加基础关宝箱
                view.AddTreasureAward("treasure_box_1", reward.icon, "X" + reward.num, true, 0);
                rewardHelper.AddRewardByID(box.rewardId, false);
            }
            
            // 添加进阶宝箱
            if ( uiState.victoryView.treasureBoxIDs.Count > 0)
            {
                Dictionary<int, int> lists = uiState.victoryView.treasureBoxIDs;
            
                List<int> sortedBoxIds = new List<int>(lists.Keys);
                sortedBoxIds.Sort();
                
                int boxType = 0;
                // Counts every advanced reward in order, so each one gets a display offset 10
                // lower than the one before it: -10, -20 and so on.
                int i = 1;
                // 根据已读取的宝箱级别读取配置宝箱列表， 并在界面中的数据
                for (int j = 0; j < sortedBoxIds.Count; j++ )
                {
                    int tBoxId = sortedBoxIds[j];
                    boxType = TreasureBoxConstants.GetBoxIDType(levels.currentLevelIndex, tBoxId);
                    for (int l = 0; l < boxCounts; ++l)
                    {
                        for( int k = 0; k < lists[tBoxId]; k++ )
                        {
                            var tRewards = user.GetTreasureBoxRewards(tBoxId);
                            ta = treasureBoxList.GetTreasure(tBoxId, tRewards);
                            user.SetTreasureBoxReward(tBoxId, ta.rewardId, 1);
                            reward = rewardDic.GetItemByID(ta.rewardId);
                            view.AddTreasureAward("treasure_box_" + (boxType+1), reward.icon, "X" + reward.num, false, -10 * i);
                            rewardHelper.AddRewardByID(ta.rewardId, false);
                            i++;
                        }
                    }
                }
            }
            view.ResetTreasureAwards();
            
            // Cleared after granting, so a later victory does not pay the same advanced boxes
            // again.
            uiState.victoryView.treasureBoxIDs.Clear();
        }
    }
}
