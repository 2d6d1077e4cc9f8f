/*
 * Fills and drives the defeat dialog after a lost level. RefreshView picks a title from the level
 * index and type, and chooses a hint from the level's stars and the player's avatars. It then
 * fills the objective text and applies side effects: puzzle mission completion, a win-streak
 * reset, switching off an expired collection event, and crediting event-shop currency. WireUp
 * subscribes the view's retry and quit events and QuitGameSignal, and TearDown must remove the
 * same pairs so no handler outlives the dialog. Navigation leaves through managedViewEvent strings
 * built from the screen id, '!' and an action name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using calmefen;
using UnityEngine;
using Pitaya;
using Pitaya.Services;

namespace TorreDor
{
    public class DefeatMediator : ManagedMediator<IDefeatView>
    {
        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public RestartLevelSignal restartLevel { get; set; }
        
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IMiniCharDic miniCharDic { get; set; }

        [Inject]
        public IScoreAndObjectivesUpdatedArgs scoreAndObjectivesArgs { get; set; }

        [Inject]
        public IUIState uiState { get; set; }

        [Inject]
        public ICustomLevelDic customLevelDic { get; set; }
        
        [Inject]
        public ICharacterInfoList characterInfoList { get; set; }
        
        [Inject]
        public PuzzleMissionDoneSignal puzzleMissionDone { get; set; }
        
        [Inject]
        public IRoundStats roundStats { get; set; }
        
        [Inject]
        public MissionDoneSignal missionDone { get; set; }
        
        [Inject]
        public IActivityConfig activity { get; set; }
        
        [Inject]
        public SaveUserSignal saveUser { get; set; }
        
        [Inject]
        public IEventShopItemList eventShopItemList { get; set; }
        
        [Inject]
        public QuitGameSignal quitGameSignal { get; set; }
        
        [Inject]
        public ISerialVictoryPiciConfigList serialVictoryPiciConfigList { get; set; }
        
        [Inject]
        public ITotalCollectActivityConfigList totalCollectActivityConfigList { get; set; }

        [Inject]
        public IPitayaService pitaya { get; set; }

        [Inject]
        public GoBackToEditorSignal goBackToEditor { get; set; }
        
        protected override void WireUp()
        {
            view.onRetry += Restart;
            view.onQuit += Quit;
            // Any quit request that arrives through the signal is forwarded as a view event while
            // this dialog is wired up.
            quitGameSignal.AddListener(QuitGameFromSignal);
        }

        protected override void TearDown()
        {
            view.onRetry -= Restart;
            view.onQuit -= Quit;
            quitGameSignal.RemoveListener(QuitGameFromSignal);
        }
        
        private void QuitGameFromSignal(string param)
        {
            // The signal's string is used unchanged as the whole event name, so the sender must
            // already have built the screen id and action part.
            managedViewEvent.Dispatch(param);
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            view.OnEsc();
        }

        private void OnRefreshGameUI(IList<ObjectiveProgress> progress, float completionPercentage)
        {
            // Writes "collected/target" into each progress entry, so 7 of 20 gives "7/20";
            // completionPercentage is accepted but not read.
            foreach (var p in progress)
            {
                p.displayText = string.Format("{0}/{1}", p.collected, p.target);
            }
        }

        public override void RefreshView()
        {
            // While a loading screen exists, the view is only hidden and the method returns, so
            // that call sets no titles or hints, resets no streak and awards no currency.
            if (LoadingHandler.CurrentInstance != null)
            {
                view.HideWhenLoading();
                return;
            }
            view.ShowAfterLoading();
            // Event levels are tested first, so an index that would also match a later branch
            // still gets an event title.
            if (LevelType.IsEventLevel(levelList.currentLevelIndex))
            {
                if (activity.currentEventMapId == 23)
                {
                    view.titleText = localizationService.GetText("new_year_stage_title");
                }
                else if (activity.currentEventMapId == 81)
                {
                    // Serial numbering restarts every EVENT_LEVEL_COUNT levels: with a count of
                    // 10, a level 23 steps past EVENT_AREAR_START_LEVEL gives 23 % 10 = 3, shown
                    // as 4.
                    int serialLevelIndex = levelList.currentLevelIndex - LevelType.EVENT_AREAR_START_LEVEL;
                    int number = (serialLevelIndex % LevelType.EVENT_LEVEL_COUNT) + 1;
                    view.titleText = localizationService.GetText("Serial_Level_title", number);
                }
                else if (LevelType.EVENT_FREE_START_LEVEL.Count <= 0)
                {
                    // With no free start levels configured, the shown number is the plain
                    // one-based offset from the event start; otherwise GetLevelViewIndex maps that
                    // offset to the displayed number.
                    view.titleText = localizationService.GetText("summer_event_stage_title", levelList.currentLevelIndex + 1 - LevelType.EVENT_AREAR_START_LEVEL);
                }
                else
                {
                    view.titleText = localizationService.GetText("summer_event_stage_title", LevelType.GetLevelViewIndex(levelList.currentLevelIndex + 1 - LevelType.EVENT_AREAR_START_LEVEL));
                }
                
            }
            else if (LevelType.IsEventSpecialLevel(levelList.currentLevelIndex))
            {
                view.titleText = localizationService.GetText("special_level_title_key");
            }
            else if (LevelType.IsSerialLevel(levelList.currentLevelIndex))
            {
                // The number is the one-based position of the current index in serialLevelLevels;
                // an index missing from the list gives IndexOf -1 and so 0.
                int number = levelList.serialLevelLevels.IndexOf(levelList.currentLevelIndex) + 1;
                view.titleText = localizationService.GetText("Repeated_checkpoint_title", number);
            }
            else if (LevelType.IsLongChallengeLevel(levelList.currentLevelIndex))
            {   //新加的活动某关卡云梯类型
                var eventmapID = ModelInstance.Instance.acitivtyConfigService.currentEventMapId;
                var longChallengeId = levelList.currentChallengeID;
                var challengeInfo = ModelInstance.Instance.longChallengeConfig.GetChallengeInfo(eventmapID, longChallengeId);
                // A level index equal to the challenge's minLevelID is shown as 2, the next one as
                // 3, and so on.
                var number = levelList.currentLevelIndex - challengeInfo.minLevelID + 2;
                view.titleText = localizationService.GetText("longchallenge_level_prestart_title", number);
            }
            else if (levelList.currentLevelIndex >= 10000)
            {
                // Indices from 10000 upward are shifted down for display: index 10000 shows 10000
                // + 1 - 9040 = 961.
                view.titleText = localizationService.GetText("ui_defeat_title", levelList.currentLevelIndex + 1 - 9040);
            }
            else
            {
                view.titleText = localizationService.GetText("ui_defeat_title", levelList.currentLevelIndex + 1);
            }

            LevelType.TypeID levelType = LevelType.GetLevelType(levelList.currentLevelIndex);
            // Mini levels overwrite whichever title was chosen above; the shown number is the
            // count of scores already recorded for that mini plus one, so two recorded scores give
            // 3.
            if (levelType == LevelType.TypeID.Mini)
            {
                var miniID = user.miniLevelData.currentMiniID;
                var mini = miniCharDic.getMiniCharByID(miniID);
                var levelscore = user.miniLevelData.GetLevelScoresByID(mini.id);
                var index = levelscore.Count + 1;
                view.titleText = localizationService.GetText("minivictory_title", index.ToString());
            }

            view.bubbleText = localizationService.GetText("ui_defeat_bubble");
            view.buttonText = localizationService.GetText("button_retry");

            int selectedPlayHeroAvatarType = user.avatarData.GetAvatarType(user.avatarData.currentFightAvatarID);
            // Integer division groups avatar types into blocks of CHARACTER_NUM_LIMIT, and the
            // block number picks the avatar shown in the dialog.
            int avatarIndex = selectedPlayHeroAvatarType / CharacterConstants.CHARACTER_NUM_LIMIT;
            view.avatar_index = avatarIndex;
            
            // The objective text must be written before view.Refresh so that the view draws the
            // updated strings.
            OnRefreshGameUI(scoreAndObjectivesArgs.progress, scoreAndObjectivesArgs.completionPercentage);
            view.Refresh();
            
            // 检查恰当的失败文案
            if (levelType != LevelType.TypeID.Mini)
            {
                // 获取当前关卡星星数
                var stars = user.GetStars(levelList.currentLevelIndex);
                // Levels with 0 or 3 stars get a hint based on avatars; 1 or 2 stars fall through
                // to the gacha hint.
                if (stars == 0 || stars == 3)
                {
                    // 获取最低通关的角色方式
                    ICustomLevel customLevel = customLevelDic.GetItemByLevel(levelList.currentLevelIndex);
                    int bestAvatarType = user.avatarData.GetAvatarType(customLevel.best_char);
                    // An avatar type of 0 for the level's best character is treated as unknown and
                    // replaced by the current one, which leads into the same-avatar branch.
                    if (bestAvatarType == 0)
                    {
                        bestAvatarType = selectedPlayHeroAvatarType;
                    }

                    if (bestAvatarType == selectedPlayHeroAvatarType)
                    {
                        var character = characterInfoList.GetCharacterByID(user.avatarData.currentFightAvatarID);
                        var ownerMiniID = user.miniLevelData.GetMiniIDByAvatar(character);
                        // The item hint is used when the fighting character belongs to a mini (an
                        // id above 0); otherwise the hint points to the mini dialog.
                        if(ownerMiniID > 0)
                        {
                            view.defeatTip = localizationService.GetText("stage_fail_tips_item");
                        }
                        else
                        {
                            // 失败提示指向MINI弹窗
                            view.defeatTip = localizationService.GetText("stage_fail_tips_mini");
                        }
                        
                    }
                    else
                    {
                        view.defeatTip = localizationService.GetText("stage_fail_tips_avatar");
                    }
                }
                else
                {
                    view.defeatTip = localizationService.GetText("stage_fail_tips_gacha");
                }
            }
            else
            {
                view.defeatTip = localizationService.GetText("stage_fail_tips_item");
            }
            
            // Puzzle mission completion is dispatched only when the round ended in the Finished
            // state.
            if (roundStats.result == GameState.Finished)
            {
                puzzleMissionDone.Dispatch();
            }
            
            //连胜活动失败时重置连胜次数
            if (activity.serialVectory)
            {
                // The streak counter is cleared in both the user data and the UI state so the two
                // stay in step, and only when GetSerialVectoryStatus holds for the current level
                // number.
                if (GetSerialVectoryStatus(levelList.level.levelNum))
                {
                    user.serialVectoryCount = 0;
                    ModelInstance.Instance.uIState.serialVicCount = 0;
                }
            }

            if (activity.totalCollect)
            {
                // This step can only switch the collection event off: it runs only while the flag
                // is set, and it writes false once the period is over or no config exists.
                bool isInBeg = CheckTotalCollectTime();
                activity.totalCollect = isInBeg;
            }
            
            // Event rewards are handled last, after the streak and collection flags have been
            // updated.
            SetEventAward();
        }

        private bool CheckTotalCollectTime()
        {
            // Only the first config entry for the control id is checked, and a current time equal
            // to end_date still counts as inside the period.
            var flag = true;
            var list = totalCollectActivityConfigList.GetConfigByControlId(activity.totalCollectControlId);
            if (list.Count == 0)
            {
                return false;
            }
            if (pitaya.nowDate > list[0].end_date)
            {
                flag = false;
            }
            return flag;
        }
        private void SetEventAward()
        {
            var levelType = LevelType.GetLevelType(levelList.currentLevelIndex);
            // Currency is credited only for Activity levels on the map whose id equals
            // eventShopEventID; in every other case the coin display is hidden with a zero count.
            if (activity.eventShopEventID > 0)
            {
                if (levelType == LevelType.TypeID.Activity && activity.currentEventMapId == activity.eventShopEventID)
                {
                    // The amount comes from the victory view's event currency count in UI state;
                    // it is added both as shop currency and as drop times for the map, and the
                    // user is saved at once.
                    var count = uiState.victoryView.eventCurreyCount;
                    user.eventShopData.AddEventCurrency(activity.eventShopEventID, count);
                    user.AddEventDropTimes(activity.currentEventMapId, count);
                    saveUser.Dispatch(false);
                    var currentIcon = "";
                    var currentItems = eventShopItemList.GetItemsByEventID(activity.eventShopEventID, activity.eventShopEventnum);
                    // The icon is taken from the first shop item of the current event number; with
                    // no items it stays empty.
                    if (currentItems.Count > 0)
                    {
                        currentIcon = currentItems[0].currencyIcon;
                    }
                    view.SetEventCoin(true, count, currentIcon);
                }
                else
                {
                    view.SetEventCoin(false, 0, "");
                }
            }
            else
            {
                view.SetEventCoin(false, 0, "");
            }
        }

        private void Quit()
        {
            audioService.Play(AudioId.NeutralButton);
            
            // A level played from the level editor goes back to the editor.
            if (EditorLoader.isActive)
            {
                goBackToEditor.Dispatch();
                return;
            }

            // Normal levels quit to "Quit" and Mini levels to "MiniQuit", and the four
            // event-style types return to the event world map; any other level type plays only the
            // button sound and dispatches nothing.
            LevelType.TypeID levelType = LevelType.GetLevelType(levelList.currentLevelIndex);
            if (levelType == LevelType.TypeID.Normal)
            {
                managedViewEvent.Dispatch(_screenId + '!' + "Quit");
            }
            else if (levelType == LevelType.TypeID.Mini)
            {
                managedViewEvent.Dispatch(_screenId + '!' + "MiniQuit");
            }
            else if (levelType == LevelType.TypeID.Activity)
            {
                managedViewEvent.Dispatch(_screenId + '!' + "ShowEventWorldMap");
            }
            else if (levelType == LevelType.TypeID.EventSpecial)
            {
                managedViewEvent.Dispatch(_screenId + '!' + "ShowEventWorldMap");
            }
            else if (levelType == LevelType.TypeID.Serial)
            {
                managedViewEvent.Dispatch(_screenId + '!' + "ShowEventWorldMap");
            }
            else if (levelType == LevelType.TypeID.LongChallenge)
            {
                managedViewEvent.Dispatch(_screenId + '!' + "ShowEventWorldMap");
            }
        }

        private void Restart()
        {
            audioService.Play(AudioId.NeutralButton);
            // The screen id is passed so the restart handler knows which screen sent the request.
            restartLevel.Dispatch(_screenId);
        }

        /// <summary>
        /// 连胜活动是否展示
        /// </summary>
        /// <param name="levelNum"></param>
        /// <returns></returns>
        private bool GetSerialVectoryStatus(int levelNum)
        {
            // The result is true only while the streak activity is on, levelNum lies in the
            // configured range for the control id, and the stars stored for levelNum - 1 are zero.
            bool isShow = false;
            if (activity.serialVectory)
            {
                // 是否在关卡范围内
                bool isInLevelRange = serialVictoryPiciConfigList.IsInLevelRange(activity.serialVectoryControlId, levelNum);

                int currentLevelStar = 0;
                currentLevelStar = user.GetStars(levelNum - 1);

                bool isNoStar = (currentLevelStar == 0);
                isShow = isInLevelRange && isNoStar;
            }
            return isShow;
        }

    }
}
