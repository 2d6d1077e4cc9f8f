using System;
using System.Collections.Generic;
using System.Linq;
using AnalyticsServer;
using strange.extensions.injector.api;
using TorreDor.Host;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // The jobs around a round: continuing after running out of moves, a won level's ranking, mini levels, event maps and
    // event levels, and what rounds report to analytics; from an app started as Unity starts it, driven through the views'
    // own handlers.
    public class EventLevelJobTests
    {
        // From the title to the map, as a first start goes, for a player arranged as the test needs.
        private static IInjectionBinder StartOnTheMap(string save, Action<IUser> arrange)
        {
            var app = AppStart.StartApp(save);
            arrange(app.GetInstance<IUser>());
            AppStart.Tap<IntroView>(view => view.StartGame());
            // A player with no level won first sees the opening story.
            for (var i = 0; i < 300 && (UnityEngine.Object.FindObjectOfType<WorldMapView_New>() == null || !UnityEngine.Object.FindObjectOfType<WorldMapView_New>().gameObject.activeInHierarchy); i++)
            {
                var story = UnityEngine.Object.FindObjectOfType<StoryManagerView>();
                if (story != null && story.gameObject.activeInHierarchy)
                {
                    AppStart.Tap<StoryManagerView>(view => view.OnEsc());
                }
                Boot.Run(1);
            }
            return app;
        }

        // Plays the round's last move (one move left; 80 gems of one colour to collect on level 5) and so loses it.
        private static void PlayUntilLost(IInjectionBinder game)
        {
            game.GetInstance<IRound>().moves = game.GetInstance<IRound>().maxMoves - 1;
            PlayUntil(game, () => game.GetInstance<IGamePhases>().currentType == PhaseType.Losing);
        }

        // Plays the board's best swaps until done (or 60 s have passed).
        private static void PlayUntil(IInjectionBinder game, Func<bool> done)
        {
            var phases = game.GetInstance<IGamePhases>();
            for (var i = 0; i < 1800 && !done(); i++)
            {
                if (phases.currentType == PhaseType.ReceivingInput)
                {
                    var move = Headless.BestMove((ICrossContextInjectionBinder)game);
                    game.GetInstance<HandleTapInputSignal>().Dispatch(move.origin);
                    game.GetInstance<ICurrentMove>().dragStarted = true;
                    game.GetInstance<HandleDragInputSignal>().Dispatch(new PairData(move.origin, move.target));
                }
                Boot.Run(1);
            }
        }

        // Level 5 (80 gems of one colour in 3 moves) started from the map by a player who won levels 1-4 and revived before
        // (so extra moves are paid for), with the diamonds given; its round lost out of moves.
        private static IInjectionBinder LoseLevelFive(int diamonds, out IInjectionBinder app)
        {
            app = StartOnTheMap(AppStart.NewSave(), player =>
            {
                for (var i = 0; i < 4; i++)
                {
                    player.SetStars(i, 3);
                    player.SetScore(i, 5000);
                }
                player.HandleCurrency(diamonds, false, "test");
                player.reviveTimes = 1;
            });
            AppStart.Tap<WorldMapView_New>(view => view.OnLevelClicked(4));
            AppStart.Tap<PreStartView>(view => view.OnStart());
            var game = AppStart.WaitForBoard();
            PlayUntilLost(game);
            return game;
        }

        [Fact]
        public void OutOfMovesBuysExtraMovesWithDiamondsAndTheRoundGoesOn()
        {
            IInjectionBinder app;
            var game = LoseLevelFive(1000, out app);
            var round = game.GetInstance<IRound>();
            var maxMoves = round.maxMoves;
            var package = app.GetInstance<IBoostsConfig>().GetPackage(0);

            AppStart.Tap<ExtraMovesView>(view => view.OnBuyMoves());
            Boot.Run(150);

            Assert.Equal(1000 - package.price, app.GetInstance<IUser>().currency);
            Assert.Equal(maxMoves + package.moves, round.maxMoves);
            Assert.Equal(PhaseType.ReceivingInput, game.GetInstance<IGamePhases>().currentType);
            Assert.Equal("Game|GameHUD", app.GetInstance<IUIFlow>().screenStack);
        }

        [Fact]
        public void TheSuperReviveRouletteTakesItsDiamondsAndGivesMovesAndOneOfItsBuffs()
        {
            // The backend runs the super revive (activity 115) for levels 1-30: out of moves, the buy button opens the
            // roulette, whose spin lands on one of the shipped buffs.
            AppStart.WhileTheBackendRuns(AppStart.Activity((int)ActivityType.SuperRevive, "1,30"), () =>
            {
                IInjectionBinder app;
                var game = LoseLevelFive(1000, out app);
                var round = game.GetInstance<IRound>();
                var maxMoves = round.maxMoves;
                var package = app.GetInstance<IBoostsConfig>().GetPackageSuper(0);

                AppStart.Tap<ExtraMovesView>(view => view.OnBuyMoves());
                AppStart.Tap<ExtraMovesView>(view => view.OnStartSpin());
                Boot.Run(300);

                Assert.Equal(1000 - package.price, app.GetInstance<IUser>().currency);
                Assert.Equal(maxMoves + package.moves, round.maxMoves);
                var buff = Assert.Single(game.GetInstance<IPassiveSkillDataPerRound>().superReviveSkillID);
                Assert.Contains(buff, new[] { 101, 102, 103 });
            });
        }

        [Fact]
        public void ARevivalTicketBuysNothingWhenThereIsNoneAndGivingUpLosesTheRound()
        {
            IInjectionBinder app;
            var game = LoseLevelFive(0, out app);
            var maxMoves = game.GetInstance<IRound>().maxMoves;

            AppStart.Tap<ExtraMovesView>(view => view.OnBuyMovesTicket());
            Assert.Equal("Game|GameHUD|ExtraMoves", app.GetInstance<IUIFlow>().screenStack);
            Assert.Equal(maxMoves, game.GetInstance<IRound>().maxMoves);

            // Too few diamonds for the moves: the diamond shop opens over the round, and closing it goes back.
            AppStart.Tap<ExtraMovesView>(view => view.OnBuyMoves());
            Assert.Equal("Game|GameHUD|ExtraMoves|AddCurrency", app.GetInstance<IUIFlow>().screenStack);
            AppStart.Tap<AddCurrencyView>(view => view.OnClose());
            Assert.Equal("Game|GameHUD|ExtraMoves", app.GetInstance<IUIFlow>().screenStack);
            Assert.Equal(maxMoves, game.GetInstance<IRound>().maxMoves);

            AppStart.Tap<ExtraMovesView>(view => view.OnContinue());
            Assert.Contains("Defeat", app.GetInstance<IUIFlow>().screenStack);
            Assert.Equal(RoundStats.Result.Lost, app.GetInstance<IRoundStats>().result);
        }

        // A start by a player who won levels 1-5, level 5 lost out of moves, then level 6 won: the analytics servers'
        // stand-in holds the tracking events and the start-up, login, mission and level events of that run, and the log
        // has no analytics failure.
        [Fact]
        public void TheStartALossAndAWinReachTheAnalyticsServers()
        {
            var logged = new List<string>();
            Application.LogCallback record = (text, trace, type) => logged.Add(text);
            Application.logMessageReceived += record;
            var sent = LocalAnalyticsServer.Shared.LogEvents().Length;
            var tracked = LocalAnalyticsServer.Shared.TrackingEvents().Length;
            try
            {
                var app = StartOnTheMap(AppStart.NewSave(), player =>
                {
                    for (var i = 0; i < 5; i++)
                    {
                        player.SetStars(i, 3);
                        player.SetScore(i, 5000);
                    }
                });
                AppStart.Tap<WorldMapView_New>(view => view.OnLevelClicked(4));
                AppStart.Tap<PreStartView>(view => view.OnStart());
                PlayUntilLost(AppStart.WaitForBoard());
                AppStart.Tap<ExtraMovesView>(view => view.OnContinue());
                AppStart.Tap<DefeatView>(view => view.OnClose());
                AppStart.Tap<WorldMapView_New>(view => view.OnLevelClicked(5));
                AppStart.Tap<PreStartView>(view => view.OnStart());
                PlayUntil(AppStart.WaitForBoard(), () => app.GetInstance<IUIFlow>().screenStack.Contains("Victory"));
                // The events go out every 10 s.
                Boot.Run(600);
            }
            finally
            {
                Application.logMessageReceived -= record;
            }

            var uid = PlayerPrefs.GetString("pitaya_user_id", "");
            var events = LocalAnalyticsServer.Shared.LogEvents().Skip(sent).ToArray();
            var tracking = LocalAnalyticsServer.Shared.TrackingEvents().Skip(tracked).ToArray();
            Assert.Contains(events, e => (string)e["tag"] == "startup" && (string)e["log"]["key"] == "PreLoadJson");
            Assert.Contains(events, e => (string)e["tag"] == "startup" && (string)e["log"]["key"] == "LoadJsonComplete");
            Assert.Contains(events, e => (string)e["tag"] == "login" && (string)e["log"]["account"] == uid && (int)e["log"]["level1"] == 5);
            Assert.Equal(new[] { "5 begin ", "5 fail OutOfMoves", "6 begin ", "6 success " }, events
                .Where(e => (string)e["tag"] == "mission" && (string)e["log"]["account"] == uid)
                .Select(e => (string)e["log"]["missionid"] + " " + (string)e["log"]["operate"] + " " + (string)e["log"]["reason"]));
            Assert.Contains(events, e => (string)e["tag"] == "level" && (string)e["log"]["account"] == uid && (int)e["log"]["level"] == 6);
            Assert.Contains(tracking, e => (string)e["event"] == "session_start");
            Assert.Equal(new[] { "5 outcome 0", "6 outcome 1" }, tracking.Where(e => (string)e["event"] == "eor")
                .Select(e => (int)e["data"]["rlvl"] + " outcome " + (int)e["data"]["outcome"]));
            Assert.DoesNotContain(logged, line => line.Contains("PitayaData") || line.Contains("Pitaya.Mission error"));
        }

        // A run whose analytics queue filled up (300 events) and was then sent: the events that come after it all reach
        // the server, none pushed out by a queue that still counts the sent ones.
        [Fact]
        public void TheEventsAfterAFullAnalyticsQueueWasSentAllReachTheServer()
        {
            StartOnTheMap(AppStart.NewSave(), player => { });
            var run = Guid.NewGuid().ToString("N");
            for (var i = 0; i < 300; i++)
            {
                EvleRix.Data.PitayaData.StartUp(run + "-fill");
            }
            // The events go out every 10 s, 200 at a time.
            Boot.Run(1800);
            EvleRix.Data.PitayaData.StartUp(run + "-a");
            EvleRix.Data.PitayaData.StartUp(run + "-b");
            Boot.Run(900);

            var keys = LocalAnalyticsServer.Shared.LogEvents().Where(e => (string)e["tag"] == "startup").Select(e => (string)e["log"]["key"]).ToArray();
            Assert.Contains(run + "-a", keys);
            Assert.Contains(run + "-b", keys);
        }

        [Fact]
        public void WinningTheLastMiniLevelFromItsMapNodeCollectsTheMiniCharacterAndLeavingItsResultShowsTheMiniScreen()
        {
            var app = StartOnTheMap(AppStart.NewSave(), player =>
            {
                // Level 1 won (mini character 1 opens after level 1), two of its three mini levels won.
                player.SetStars(0, 3);
                player.SetScore(0, 5000);
                player.miniLevelData.AddMiniLevelScore(1, 3000);
                player.miniLevelData.AddMiniLevelScore(1, 3000);
            });
            var user = app.GetInstance<IUser>();

            AppStart.Tap<WorldMapMiniLevelView>(view => view.OnMiniLevelClick());
            AppStart.Tap<MiniLevelView>(view => view.OnStartMiniGame());
            Assert.Contains("MiniStart", app.GetInstance<IUIFlow>().screenStack);
            AppStart.Tap<MiniPreStartView>(view => view.OnStart());
            PlayUntil(AppStart.WaitForBoard(), () => app.GetInstance<IUIFlow>().screenStack.Contains("MiniVictory"));
            AppStart.Tap<MiniVictoryView>(view => view.OnMiniQuit());

            Assert.Contains("MiniResult", app.GetInstance<IUIFlow>().screenStack);
            Assert.Equal(3, user.miniLevelData.GetLevelScoresByID(1).Count);
            AppStart.Tap<MiniResultView>(view => view.OnCancel());
            Assert.StartsWith("WorldMap|BottomAppHUD|AppHUD|MiniLevel", app.GetInstance<IUIFlow>().screenStack);
        }

        [Fact]
        public void APreBoostPickedOnTheMiniStartIsPaidInCoinsWhenTheMiniLevelStarts()
        {
            // Level 1 won opens mini character 1's levels; the mini level (999) offers pre-boosts 101-103, 101 for 100 coins.
            var app = StartOnTheMap(AppStart.NewSave(), player =>
            {
                player.SetStars(0, 3);
                player.SetScore(0, 5000);
                player.HandleCoin(0, 1000);
            });
            var user = app.GetInstance<IUser>();
            var coins = user.coin;
            AppStart.Tap<WorldMapMiniLevelView>(view => view.OnMiniLevelClick());
            AppStart.Tap<MiniLevelView>(view => view.OnStartMiniGame());
            Assert.Equal(new[] { 101, 102, 103 }, UnityEngine.Object.FindObjectOfType<MiniPreStartView>().buffItemController.Select(slot => slot.itemData.item_id));

            AppStart.Tap<MiniPreStartView>(view => view.OnClickBuffItem(view.buffItemController[0].gameObject));
            AppStart.Tap<MiniPreStartView>(view => view.OnStart());
            AppStart.WaitForBoard();

            Assert.Equal(coins - 100, user.coin);
            Assert.True(app.GetInstance<IRoundStats>().prestartItems.ContainsKey("101"));
        }

        [Fact]
        public void AMiniStartWithNoLivesOffersTheLivesRefillFirstAndStartsAfterIt()
        {
            var app = StartOnTheMap(AppStart.NewSave(), player =>
            {
                player.SetStars(0, 3);
                player.SetScore(0, 5000);
                player.HandleCurrency(100 - player.currency, false, "test");
                player.lives = 0;
                player.nextLiveAt = Alsanor.ThreadSafe.Time.EpochTime() + 15 * 60;
            });
            var user = app.GetInstance<IUser>();
            var energy = user.energy;
            AppStart.Tap<WorldMapMiniLevelView>(view => view.OnMiniLevelClick());
            AppStart.Tap<MiniLevelView>(view => view.OnStartMiniGame());
            AppStart.Tap<MiniPreStartView>(view => view.OnStart());
            Assert.EndsWith("|AddLives", app.GetInstance<IUIFlow>().screenStack);
            Assert.Equal(energy, user.energy);

            AppStart.Tap<AddLivesView>(view => view.OnBuyLives());
            Assert.Equal(PhaseType.ReceivingInput, AppStart.WaitForBoard().GetInstance<IGamePhases>().currentType);
            Assert.Equal(app.GetInstance<ISettings>().maxLives, user.lives);
            Assert.True(user.energy < energy);
        }

        [Fact]
        public void AWinInTheSerialVictoryRangeCountsTheStreakAndMailsItsBoxReward()
        {
            // The backend runs the serial-victory activity with batch 1 (levels 1-20; its first step's box holds 100 coins).
            AppStart.WhileTheBackendRuns(AppStart.Activity((int)ActivityType.SerialVectory, "1"), () =>
            {
                var save = AppStart.NewSave();
                var app = StartOnTheMap(save, player => { });
                AppStart.Tap<WorldMapView_New>(view => view.OnLevelClicked(0));
                AppStart.Tap<PreStartView>(view => view.OnStart());
                PlayUntil(AppStart.WaitForBoard(), () => app.GetInstance<IUIFlow>().screenStack.Contains("Victory"));
                Boot.Run(120);

                var user = app.GetInstance<IUser>();
                Assert.Equal(1, user.serialVectoryCount);
                Assert.Single(user.localMail, mail => mail.StartsWith("AddCoin&") && mail.EndsWith("&100"));
                Assert.Equal(1, AppStart.StartApp(save).GetInstance<IUser>().serialVectoryCount);
            });
        }

        [Fact]
        public void AWonLevelsRankingListsTheFriendsWithTheirScores()
        {
            // Levels 1-4 won (the ranking shows from level 5 on); a friend on the backend scored 9000 on level 1.
            var app = StartOnTheMap(AppStart.NewSave(), player =>
            {
                for (var i = 0; i < 4; i++)
                {
                    player.SetStars(i, 1);
                    player.SetScore(i, 1000);
                }
            });
            var friend = AppStart.NewPlayer();
            AppStart.Call("friend/addById", friend, "{\"fid\":\"" + PlayerPrefs.GetString("pitaya_user_id", "") + "\"}");
            AppStart.Call("player/sync", friend, "{\"name\":\"Friend\",\"current_level\":1,\"level_score\":9000}");

            AppStart.Tap<WorldMapView_New>(view => view.OnLevelClicked(0));
            AppStart.Tap<PreStartView>(view => view.OnStart());
            PlayUntil(AppStart.WaitForBoard(), () => app.GetInstance<IUIFlow>().screenStack.Contains("ScoreRank"));
            Boot.Run(30);

            var rows = UnityEngine.Object.FindObjectOfType<ScoreRankView>().grid.GetComponentsInChildren<ScoreRankPlayer>();
            Assert.Contains(rows, row => row.nameLabel.text == "Friend" && row.scoreLabel.text == "9,000");
            Assert.Contains(rows, row => row.selfLabel.activeSelf && row.scoreLabel.text == app.GetInstance<IUser>().GetScore(0).ToString("#,###"));
        }

        // Levels 1-10 won and the event map's first level with eventStars (none when 0), the player arranged further as
        // the test needs; then on to the running event map from the HUD.
        private static IInjectionBinder OnTheEventMap(string save, int eventStars = 3, Action<IUser> arrange = null)
        {
            var app = StartOnTheMap(save, player =>
            {
                for (var i = 0; i < 10; i++)
                {
                    player.SetStars(i, 3);
                    player.SetScore(i, 5000);
                }
                if (eventStars > 0)
                {
                    player.SetStars(LevelType.EVENT_AREAR_START_LEVEL, eventStars);
                    player.SetScore(LevelType.EVENT_AREAR_START_LEVEL, 5000);
                }
                if (arrange != null)
                {
                    arrange(player);
                }
            });
            AppStart.Tap<BottomAppHUDView>(view => view.OnEventIn());
            AppStart.Tap<EventMapSelectView>(view => view.mapItems[0].OnClick());
            return app;
        }

        [Fact]
        public void TheEventMapsSpecialLevelIsPlayedFromItsPopupAndItsStarsAndScoreAreSaved()
        {
            AppStart.WhileTheBackendRuns(AppStart.Activity(400, "400,1"), () =>
            {
                // Levels 1-10 and the event map's first level won: its special level (4001, for the penguin) opens.
                var save = AppStart.NewSave();
                var app = OnTheEventMap(save);
                AppStart.Tap<WorldMapEventSpecialLevelView>(node => node.OnSpecialLevelClick());
                Assert.EndsWith("EventSpecialLevel", app.GetInstance<IUIFlow>().screenStack);
                AppStart.Tap<EventSpecialLevelView>(view => view.OnStart());
                AppStart.Tap<PreStartView>(view => view.OnStart());
                // Retried from the pause screen: its popup comes back over the event map, and its close goes back there.
                AppStart.WaitForBoard();
                AppStart.Tap<GameHUDView>(view => view.OnPause());
                AppStart.Tap<PauseView>(view => view.OnReplay());
                Assert.Equal("EventWorldMap|BottomAppHUD|AppHUD|EventSpecialLevel", app.GetInstance<IUIFlow>().screenStack);
                AppStart.Tap<EventSpecialLevelView>(view => view.OnCancel());
                Assert.Equal("EventWorldMap|BottomAppHUD|AppHUD", app.GetInstance<IUIFlow>().screenStack);
                AppStart.Tap<WorldMapEventSpecialLevelView>(node => node.OnSpecialLevelClick());
                AppStart.Tap<EventSpecialLevelView>(view => view.OnStart());
                AppStart.Tap<PreStartView>(view => view.OnStart());
                var game = AppStart.WaitForBoard();
                Assert.Equal(4001, game.GetInstance<ILevel>().levelNum);
                PlayUntil(game, () => app.GetInstance<IUIFlow>().screenStack.Contains("Victory"));
                AppStart.Tap<VictoryView>(view => view.OnClose());
                Boot.Run(120);

                // Back on the event map, the won special level now opens its victory popup.
                AppStart.Tap<WorldMapEventSpecialLevelView>(node => node.OnSpecialLevelClick());
                Assert.Contains("EventWorldMap", app.GetInstance<IUIFlow>().screenStack);
                Assert.EndsWith("EventSpecialVictory", app.GetInstance<IUIFlow>().screenStack);
                var user = app.GetInstance<IUser>();
                Assert.InRange(user.GetStars(4000), 1, 3);
                Assert.True(user.GetScore(4000) > 0);
                var saved = AppStart.StartApp(save).GetInstance<IUser>();
                Assert.Equal(user.GetStars(4000), saved.GetStars(4000));
            });
        }

        [Fact]
        public void AWonSerialLevelIsMarkedClearedForTodayAndTheSerialScreenOverTheEventMapMovesOnToTheNext()
        {
            AppStart.WhileTheBackendRuns(AppStart.Activity(400, "400,1"), () =>
            {
                // Levels 1-10 and the event map's first level won: its serial node (levels 5001 and 5002) opens.
                var save = AppStart.NewSave();
                var app = OnTheEventMap(save);
                AppStart.Tap<WorldMapSerialLevelView>(node => node.OnSerialLevelClick());
                Assert.EndsWith("SerialLevel", app.GetInstance<IUIFlow>().screenStack);
                AppStart.Tap<SerialLevelView>(view => view.OnStartClick());
                Assert.Equal("EventWorldMap|BottomAppHUD|AppHUD|PreStart", app.GetInstance<IUIFlow>().screenStack);
                AppStart.Tap<PreStartView>(view => view.OnStart());
                var game = AppStart.WaitForBoard();
                Assert.Equal(5001, game.GetInstance<ILevel>().levelNum);
                PlayUntil(game, () => app.GetInstance<IUIFlow>().screenStack.Contains("Victory"));
                AppStart.Tap<VictoryView>(view => view.OnClose());
                Boot.Run(120);

                var user = app.GetInstance<IUser>();
                Assert.True(user.IsSerialLevelClear(5000));
                Assert.Equal("EventWorldMap|BottomAppHUD|AppHUD|SerialLevel", app.GetInstance<IUIFlow>().screenStack);
                Assert.Equal(5001, app.GetInstance<ILevelList>().currentLevelIndex);
                AppStart.Tap<SerialLevelView>(view => view.OnCancel());
                Assert.Equal("EventWorldMap|BottomAppHUD|AppHUD", app.GetInstance<IUIFlow>().screenStack);
                // After a restart the serial node and screen still go on from the second level.
                Assert.Equal(5001, AppStart.StartApp(save).GetInstance<IUIState>().serialLevel.GetSerialLevelState(new System.Collections.Generic.List<int> { 5000, 5001 }));
            });
        }

        [Fact]
        public void TheLongChallengesDoorOpensOnTheEventMapsStarsAndItsLevelsArePlayedInTurn()
        {
            AppStart.WhileTheBackendRuns(AppStart.Activity(400, "400,1"), () =>
            {
                // The event map's first level won with three stars, the stars the long challenge's door asks for.
                var save = AppStart.NewSave();
                var app = OnTheEventMap(save);
                AppStart.Tap<LongChallengeLevelView>(view => view.OnClickDoorCallBack());
                var user = app.GetInstance<IUser>();
                Assert.Equal(6000, user.dicLongChallengeLevelProgress["400_1"]);
                AppStart.Tap<LongChallengeLevelView>(view => view.OnClickLevelNode());
                AppStart.Tap<PreStartView>(view => view.OnStart());
                var game = AppStart.WaitForBoard();
                Assert.Equal(6001, game.GetInstance<ILevel>().levelNum);
                PlayUntil(game, () => app.GetInstance<IUIFlow>().screenStack.Contains("Victory"));
                AppStart.Tap<VictoryView>(view => view.OnClose());
                Boot.Run(120);

                // Back on the event map the challenge goes on at its second level; the won level is saved.
                Assert.Contains("EventWorldMap", app.GetInstance<IUIFlow>().screenStack);
                Assert.Equal(6001, user.dicLongChallengeLevelProgress["400_1"]);
                Assert.InRange(AppStart.StartApp(save).GetInstance<IUser>().GetStars(6000), 1, 3);
            });
        }

        [Fact]
        public void TheLongChallengesLastLevelPlayedAgainAndWonFinishesItsMissionWhoseRewardIsClaimedOnTheActivityRewardScreen()
        {
            AppStart.WhileTheBackendRuns(AppStart.Activity(400, "400,1"), () =>
            {
                // The door opened before and the challenge's first two levels won.
                var app = OnTheEventMap(AppStart.NewSave(), 3, player =>
                {
                    player.dicLongChallengeLevelProgress["400_1"] = 6000;
                    player.SetStars(6000, 3);
                    player.SetStars(6001, 3);
                });
                AppStart.Tap<LongChallengeLevelView>(view => view.OnClickLevelNode());
                AppStart.Tap<PreStartView>(view => view.OnStart());
                // Played again from the pause screen: its start screen comes back over the event map.
                AppStart.WaitForBoard();
                AppStart.Tap<GameHUDView>(view => view.OnPause());
                AppStart.Tap<PauseView>(view => view.OnReplay());
                Assert.Equal("EventWorldMap|BottomAppHUD|AppHUD|PreStart", app.GetInstance<IUIFlow>().screenStack);
                AppStart.Tap<PreStartView>(view => view.OnStart());
                var game = AppStart.WaitForBoard();
                Assert.Equal(6003, game.GetInstance<ILevel>().levelNum);
                PlayUntil(game, () => app.GetInstance<IUIFlow>().screenStack.Contains("Victory"));
                AppStart.Tap<VictoryView>(view => view.OnClose());
                Boot.Run(120);

                // Map 400's long-challenge mission (its reward 1, an energy) is done: it is claimed on the activity reward
                // screen, not mailed.
                Assert.EndsWith("EventWorldMap|BottomAppHUD|AppHUD", app.GetInstance<IUIFlow>().screenStack);
                var user = app.GetInstance<IUser>();
                Assert.DoesNotContain(user.localMail, mail => mail.StartsWith("longchallenge_400_1"));
                AppStart.Tap<BottomAppHUDView>(view => view.OnShowActivityReward());
                var row = UnityEngine.Object.FindObjectOfType<ActivityRewardView>().grid.GetComponentsInChildren<ActivityRewardItem>()
                    .Single(item => item.descLabel.text == "Win the 3 levels of the long challenge");
                Assert.Equal("3/3", row.progressLabel.text);
                Assert.True(row.getButton.activeSelf);
                var energy = user.energy;
                row.OnGet();
                Boot.Run(60);
                Assert.Equal(energy + 1, user.energy);
                Assert.Equal(2, user.activityRewardMissionData.GetMissionState(2));
            });
        }

        [Fact]
        public void TheLongChallengesDoorStaysShutWithTooFewStarsAndShowsTheStarsStillNeeded()
        {
            AppStart.WhileTheBackendRuns(AppStart.Activity(400, "400,1"), () =>
            {
                // No event level won yet.
                var app = OnTheEventMap(AppStart.NewSave(), 0);
                AppStart.Tap<LongChallengeLevelView>(view => view.OnClickDoorCallBack());
                Assert.Empty(app.GetInstance<IUser>().dicLongChallengeLevelProgress);
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<MiniStarTip>());
                // Its levels cannot be started.
                AppStart.Tap<LongChallengeLevelView>(view => view.OnClickLevelNode());
                Assert.DoesNotContain("PreStart", app.GetInstance<IUIFlow>().screenStack);
            });
        }

        [Fact]
        public void TheEventMapsActivityRewardScreenShowsItsFinishedMissionWhoseRewardIsClaimedAndMarkedDone()
        {
            AppStart.WhileTheBackendRuns(AppStart.Activity(400, "400,1"), () =>
            {
                // The event map's first level won: map 400's first mission, to win one event level for a coin (reward 3), is done.
                var save = AppStart.NewSave();
                var app = OnTheEventMap(save);
                var user = app.GetInstance<IUser>();
                var coins = user.coin;
                // Once the map is in, the HUD shows its activity reward button in place of the video button.
                Boot.Run(120);
                Assert.True(UnityEngine.Object.FindObjectOfType<BottomAppHUDView>().activityRewardBt.activeSelf);
                AppStart.Tap<BottomAppHUDView>(view => view.OnShowActivityReward());
                Assert.EndsWith("|ActivityReward", app.GetInstance<IUIFlow>().screenStack);
                var row = UnityEngine.Object.FindObjectOfType<ActivityRewardView>().grid.GetComponentInChildren<ActivityRewardItem>();
                Assert.Equal("Win 1 event level", row.descLabel.text);
                Assert.Equal("1/1", row.progressLabel.text);
                Assert.True(row.getButton.activeSelf);

                row.OnGet();
                Boot.Run(60);
                Assert.Equal(coins + 1, user.coin);
                row = UnityEngine.Object.FindObjectOfType<ActivityRewardView>().grid.GetComponentInChildren<ActivityRewardItem>();
                Assert.True(row.doneMark.activeSelf);
                Assert.False(row.getButton.activeSelf);
                Assert.Equal(2, AppStart.StartApp(save).GetInstance<IUser>().activityRewardMissionData.GetMissionState(1));
            });
        }

        [Fact]
        public void TheEventMapsTreasureLevelGivesItsBoxRewardAndIsPlayedOnceADay()
        {
            AppStart.WhileTheBackendRuns(AppStart.Activity(400, "400,1"), () =>
            {
                // The event map's first level won: its treasure level opens.
                var app = OnTheEventMap(AppStart.NewSave());
                var user = app.GetInstance<IUser>();
                var coins = user.coin;
                AppStart.Tap<WorldMapRewardLevel>(view => view.onClickLevel());
                AppStart.Tap<PreStartView>(view => view.OnStart());
                var game = AppStart.WaitForBoard();
                Assert.Equal(LevelType.TREASURE_BASE_LEVEL + 1, game.GetInstance<ILevel>().levelNum);
                PlayUntil(game, () => app.GetInstance<IUIFlow>().screenStack.Contains("Victory"));
                Assert.Equal(1, user.GetTreasureBoxRewards(4)[1]);
                AppStart.Tap<VictoryView>(view => view.OnClose());
                Boot.Run(120);
                Assert.True(user.coin > coins);
                Assert.Equal(1, user.listRewardLevelPlayed[LevelType.TREASURE_BASE_LEVEL]);

                // Played today: a second tap only says so.
                AppStart.Tap<WorldMapRewardLevel>(view => view.onClickLevel());
                Assert.EndsWith("Common", app.GetInstance<IUIFlow>().screenStack);
                Assert.DoesNotContain("PreStart", app.GetInstance<IUIFlow>().screenStack);
            });
        }

        [Fact]
        public void TheEventButtonLeadsIntoTheRunningEventMapAndStartsItsFirstLevel()
        {
            // The backend runs the default event map (map data 400 in activity_config).
            AppStart.WhileTheBackendRuns(AppStart.Activity(400, "400,1"), () =>
            {
                // Levels 1-10 won (the event entry opens after level 10).
                var app = StartOnTheMap(AppStart.NewSave(), player =>
                {
                    for (var i = 0; i < 10; i++)
                    {
                        player.SetStars(i, 3);
                        player.SetScore(i, 5000);
                    }
                });
                AppStart.Tap<BottomAppHUDView>(view => view.OnEventIn());
                Assert.EndsWith("EventMapSelect", app.GetInstance<IUIFlow>().screenStack);
                AppStart.Tap<EventMapSelectView>(view => view.mapItems[0].OnClick());
                Boot.Run(300);

                Assert.True(app.GetInstance<ILevelList>().isInEventMap);
                Assert.Contains("EventWorldMap", app.GetInstance<IUIFlow>().screenStack);
                AppStart.Tap<EventWorldMapView>(view => view.OnLevelClicked(0));
                AppStart.Tap<PreStartView>(view => view.OnStart());
                var game = AppStart.WaitForBoard();
                Assert.Equal(LevelType.EVENT_AREAR_START_LEVEL + 1, game.GetInstance<ILevel>().levelNum);
                Assert.Equal(PhaseType.ReceivingInput, game.GetInstance<IGamePhases>().currentType);
            });
        }
    }
}
