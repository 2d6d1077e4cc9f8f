/*
 * Drives the app as Unity starts it, through the views' own handlers and Boot.Run frames. It
 * checks mission claiming, the mission panel, the pay-check and total-collect tabs, puzzle pages
 * won by play, and the rate-us invite after the set level. The host's player wins a level in runs
 * started with StartApp(save, 9000, true). A later StartApp on the same save reloads it, which is
 * how the tests see that progress and claims were saved. Energy, currency and mission state are
 * compared before and after; mission state 1 means done and 2 means claimed.
 */
using System;
using TorreDor.Host;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // Missions, the puzzle book and the map's rate-us invite, from an app started as Unity starts it.
    public class MissionJobTests
    {
        [Fact]
        public void ADailyMissionDoneByAWinIsClaimedFromTheMissionScreenAndSaved()
        {
            // The host's player wins level 1: the results screen reports the win as mission progress (goal 1).
            var save = AppStart.NewSave();
            // The host's player plays here over the save created above.
            AppStart.StartApp(save, 9000, true);
            // This is a second start over the same save, so the mission progress checked below is
            // what the first run saved.
            var app = AppStart.StartApp(save);
            UnityEngine.Object.FindObjectOfType<IntroView>().OnStart();
            Boot.Run(60);
            var user = app.GetInstance<IUser>();
            var mission = app.GetInstance<IMissionConfigList>().DailyMissionConfigs[0];
            Assert.Equal(1, user.missionData.GetMissionState(mission.id));
            // Read before the claim, so the award shows as a difference of one.
            var energy = user.energy;

            UnityEngine.Object.FindObjectOfType<BottomAppHUDView>().OnMission();
            Boot.Run(60);
            // The screen stack is one string of screen names joined by '|', so the mission screen
            // being on top shows at its end.
            Assert.EndsWith("|Mission", app.GetInstance<IUIFlow>().screenStack);
            // Several MissionView objects can exist; the one named MissionScreen carries the panel
            // and grids used below.
            var view = Array.Find(UnityEngine.Object.FindObjectsOfType<MissionView>(), screen => screen.name == "MissionScreen");
            view.OnMission();
            Boot.Run(30);
            // The daily grid's first row is the one claimed.
            view.dailyGrid.GetComponentInChildren<MissionItemView>().OnGetAward();
            Boot.Run(60);

            Assert.Equal(2, user.missionData.GetMissionState(mission.id));
            Assert.Equal(energy + 1, user.energy);
            // A fresh start over the save still reads state 2, so the claim was saved as well as
            // applied.
            Assert.Equal(2, AppStart.StartApp(save).GetInstance<IUser>().missionData.GetMissionState(mission.id));
        }

        [Fact]
        public void TheMissionButtonClosesThePanelAndItsBackdropAfterIt()
        {
            // The mission screen's button opens the panel over its backdrop; pressed again, it closes the panel, and
            // the backdrop hides 0.5 s later.
            var app = AppStart.StartOnMap(AppStart.NewSave());
            // The mission screen is opened by its managed-view event instead of the HUD button.
            app.GetInstance<ManagedViewEventSignal>().Dispatch("!ShowMission");
            Boot.Run(60);
            var view = Array.Find(UnityEngine.Object.FindObjectsOfType<MissionView>(), screen => screen.name == "MissionScreen");
            view.OnMission();
            Boot.Run(30);
            // bg is the backdrop, shown while the panel is open.
            Assert.True(view.bg.activeSelf);

            view.OnMission();
            Boot.Run(60);
            // The 60-frame wait lets the delayed hide run before the check.
            Assert.False(view.bg.activeSelf);
        }

        [Fact]
        public void ThePayCheckAndTotalCollectTabsListTheirRowsAndACollectRowBoughtWithDiamondsPays()
        {
            // The backend runs a single-charge pay check (activity 111, rows of control 1) and a total collect (activity
            // 505, control 1, from level 1): the mission screen's missions button adds their tabs beside the daily one.
            AppStart.WhileTheBackendRuns(AppStart.Activity((int)ActivityType.ChargeSingle, "1"), () =>
                AppStart.WhileTheBackendRuns(AppStart.Activity((int)ActivityType.TotalCollect, "1$1,30"), () =>
                {
                    var app = AppStart.StartOnMap(AppStart.NewSave());
                    var user = app.GetInstance<IUser>();
                    // Adds the difference to 100, so the balance is exactly 100 whatever a new
                    // save starts with. The later 90 is then 100 less the row's 10 diamonds.
                    user.HandleCurrency(100 - user.currency, false, "test");

                    app.GetInstance<ManagedViewEventSignal>().Dispatch("!ShowMission");
                    Boot.Run(60);
                    Assert.EndsWith("|Mission", app.GetInstance<IUIFlow>().screenStack);
                    var view = Array.Find(UnityEngine.Object.FindObjectsOfType<MissionView>(), screen => screen.name == "MissionScreen");
                    view.OnMission();
                    Boot.Run(30);
                    var tabs = UnityEngine.Object.FindObjectsOfType<PayCheckTab>();
                    // Errors logged while these taps run are collected into one string; an empty
                    // string at the end means none were logged.
                    var errors = AppStart.ErrorsWhile(() =>
                    {
                        Array.Find(tabs, tab => tab.tabType == EPayTabType.PaySingle).OnClick();
                        Boot.Run(30);
                        // The pay-check row shows no progress yet against its goal of 100.
                        Assert.Equal("0/100", view.normalGrid.GetComponentInChildren<PayCheckMissionItemView>().goalLabel.text);

                        // The collect row's diamond button (10 diamonds), confirmed; then its reward claimed from a chest.
                        Array.Find(tabs, tab => tab.tabType == EPayTabType.TotalCollect).OnClick();
                        Boot.Run(30);
                        // The diamond button asks for confirmation through the shared CommonView
                        // dialog, whose confirm follows.
                        view.normalGrid.GetComponentInChildren<TotalCollectMissionItemView>().OnAddDiamond();
                        Boot.Run(30);
                        UnityEngine.Object.FindObjectOfType<CommonView>().OnConfirmClick();
                        Boot.Run(30);
                        var row = view.normalGrid.GetComponentInChildren<TotalCollectMissionItemView>();
                        // getBt shown means the paid row can now be claimed.
                        Assert.True(row.getBt.activeSelf);
                        row.OnGetAward();
                        Boot.Run(30);
                        // The award is taken by picking the collect box after the row's claim.
                        view.OnSelectCollectBox();
                        Boot.Run(60);
                    });

                    Assert.Equal("", errors);
                    // 100 less the collect row's 10 diamonds is 90, so nothing else in the run may
                    // spend diamonds.
                    Assert.Equal(90, user.currency);
                    // State 2: the collect mission with id 1 is claimed.
                    Assert.Equal(2, user.totalCollectMissionData.GetMissionState(1));
                    // The reward arrives as local mail whose id begins with AddCoin&.
                    Assert.Contains(user.localMail, mail => mail.StartsWith("AddCoin&"));
                }));
        }

        [Fact]
        public void WinningTheLevelOfAPuzzleMissionCompletesItsPageWhichTheBookShowsWithItsReward()
        {
            // A player holding three pictures of the first book's first page (112-114); the host's player wins level 1, the
            // mission of the page's last picture (111).
            var save = AppStart.NewSave();
            // This first start only stores the three pictures. Its save is written before the
            // host's player plays on the same save.
            var first = AppStart.StartApp(save);
            foreach (var pic in new[] { 112, 113, 114 })
            {
                first.GetInstance<IUser>().AddPuzzlePic(pic);
            }
            first.GetInstance<SaveUserSignal>().Dispatch(true);
            // One frame lets the save signal's work finish before the next start reads the save.
            Boot.Run(1);
            AppStart.StartApp(save, 9000, true);

            // A fresh start over the save, now holding the three given pictures and the one won by
            // play.
            var app = AppStart.StartOnMap(save);
            var user = app.GetInstance<IUser>();
            Assert.True(user.IsGetPuzzlePic(111));
            AppStart.Tap<BottomAppHUDView>(view => view.OnPuzzle());
            Assert.Contains("Puzzle", app.GetInstance<IUIFlow>().screenStack);
            AppStart.Tap<PuzzleView>(view => view.OpenBook(Array.Find(view.covers, cover => cover.bookIndex == 1)));
            var book = Array.Find(UnityEngine.Object.FindObjectOfType<PuzzleView>().books, b => b.bookIndex == 1);
            // The catalog's first entry opens the page checked below as page 11.
            book.OnCatalogClick(book.catalogGrid.GetComponentsInChildren<PuzzleCatalog>()[0]);
            Boot.Run(30);

            Assert.Equal(11, book.pageId);
            // The picture won by play shows uncovered once its reveal has played.
            Assert.False(Array.Find(book.puzzlePicsGroup, pic => pic.picId == 111).emptyNode.activeSelf);
            // With all four pictures held, the page shows as cleared and offers its award.
            Assert.True(book.pageClearNode.activeSelf);
            Assert.True(book.hasPageAwardNode.activeSelf);
            book.GetPageAward();
            Boot.Run(30);
            Assert.Contains(user.localMail, mail => mail.StartsWith("puzzle_2011&"));
            // After the claim the test expects HasPuzzleAward(2011) to be false, with the reward
            // now in local mail.
            Assert.False(user.HasPuzzleAward(2011));
        }

        [Fact]
        public void WinningTheSetLevelBringsTheRateUsInviteWhoseSurveyMailTheInboxPays()
        {
            // Levels before the set one cleared as setup; the host's player wins the set level.
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            var user = app.GetInstance<IUser>();
            var settings = app.GetInstance<ISettings>();
            var flow = app.GetInstance<IUIFlow>();
            user.storyPlayedData.Add("1");
            // Max level is set one below the set level, so winning the next level makes
            // maxLevelIndex equal showRateUsAfterLevel.
            user.GMSetMaxLevel((settings.showRateUsAfterLevel - 1).ToString());
            // 30 friend points is enough to pay the gate that shows before the invite.
            user.friendPoint = 30;
            var player = new GameObject("Player");
            // Kept across scene loads, so the player outlives the switch from the map to the level
            // and back.
            UnityEngine.Object.DontDestroyOnLoad(player);
            player.AddComponent<Player>();
            // Back on the map the player's part is over (it would end the run).
            for (var i = 0; i < 900 && !(user.maxLevelIndex == settings.showRateUsAfterLevel && flow.screenStack.StartsWith("WorldMap")); i++)
            {
                // Ten frames a step for at most 900 steps, until the win is recorded and WorldMap
                // is the bottom screen again.
                Boot.Run(10);
            }
            // The player is removed at that point, and 180 frames then let the map's screens after
            // the win appear.
            UnityEngine.Object.Destroy(player);
            Boot.Run(180);
            // The next level (10) is gated (level_lock): its gate shows first, and once paid the invite follows.
            AppStart.Tap<LevelUnlockView>(view => view.UnlockWithFriendPoint());
            AppStart.Tap<LevelUnlockView>(view => view.ConfirmUnlockWithFriendPoint());
            Boot.Run(60);
            Assert.EndsWith("|Common", flow.screenStack);
            Assert.Equal(7, app.GetInstance<ICommonConfirm>().state);

            var opened = "";
            // Picks out only the OpenURL log lines; the assertion below expects opening a URL to
            // show up as such a message.
            Application.LogCallback log = (message, stack, type) => opened += message.StartsWith("Application.OpenURL: ") ? message : "";
            Application.logMessageReceived += log;
            UnityEngine.Object.FindObjectOfType<CommonView>().OnConfirmClick();
            // Unsubscribed straight after the click, so later log lines cannot add to opened.
            Application.logMessageReceived -= log;
            Boot.Run(30);
            Assert.Equal("Application.OpenURL: " + settings.rateUsURL, opened);
            // Guards against both sides being empty, which would let the comparison above pass
            // without any URL.
            Assert.NotEqual("", settings.rateUsURL);

            // The survey mail is claimed in the inbox.
            var energy = user.energy;
            var inbox = UnityEngine.Object.FindObjectOfType<MailView>();
            inbox.OnMail();
            Boot.Run(120);
            // Only items that carry mail data are checked; the survey reward's mail id starts with
            // survey_award&.
            inbox.OnReceiveAward(Array.Find(UnityEngine.Object.FindObjectsOfType<MailItem>(), item => item.mailData != null && item.mailData.mid.StartsWith("survey_award&")));
            Boot.Run(30);
            Assert.Equal(energy + 1, user.energy);
            // The claimed mail is gone from local mail.
            Assert.DoesNotContain(user.localMail, mail => mail.StartsWith("survey_award&"));
        }

        [Fact]
        public void FinishingTheDaysMissionFinishesItsAllDoneMissionAndClaimAllPaysBoth()
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            var missions = app.GetInstance<IMissionConfigList>();
            user.storyPlayedData.Add("1");
            UnityEngine.Object.FindObjectOfType<IntroView>().OnStart();
            Boot.Run(120);
            // Level 1 won, as the results screen reports it.
            app.GetInstance<MissionDoneSignal>().Dispatch(new MissionVO(1, 1, 1, false));
            // The dispatch above is the only progress made. Finishing the day's mission also marks
            // the all-done mission done.
            Assert.Equal(1, user.missionData.GetMissionState(missions.missionAllDoneId));
            var energy = user.energy;

            UnityEngine.Object.FindObjectOfType<BottomAppHUDView>().OnMission();
            Boot.Run(60);
            var view = Array.Find(UnityEngine.Object.FindObjectsOfType<MissionView>(), screen => screen.name == "MissionScreen");
            view.OnMission();
            Boot.Run(30);
            // The panel's claim-all opens the MissionAward screen, and the payment is checked
            // after that screen's own claim-all runs.
            view.GetAllAward();
            Boot.Run(30);
            Assert.EndsWith("|MissionAward", app.GetInstance<IUIFlow>().screenStack);
            UnityEngine.Object.FindObjectOfType<MissionAwardView>().GetAllAward();

            // The rise of two covers both claims, the day's mission and its all-done mission.
            Assert.Equal(energy + 2, user.energy);
            // Every daily mission config ends in state 2.
            Assert.All(missions.DailyMissionConfigs, mission => Assert.Equal(2, user.missionData.GetMissionState(mission.id)));
        }
    }
}
