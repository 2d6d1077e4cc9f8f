/*
 * Plays the core jobs of the game from an app started as Unity starts it. These cover opening a
 * level from the map, starting, pausing and quitting a round, playing moves, winning through the
 * host's player, turning map pages and themes, pre-boosts, boosts bought and used on the board,
 * level gates and the companion skill. Private helpers chain the usual routes: StartOnTheMap or
 * ReturningOnTheMap reach the map, StartLevelOne goes on to the board, PlayAMove plays one swap
 * and waits for input, and QuitFromPause leaves a round. Progress is set directly on IUser instead
 * of by play, and every wait is a frame loop over Boot.Run capped at a count. App models such as
 * IUser come from the app's binder, while board and phase models come from the binder WaitForBoard
 * returns.
 */
using System;
using System.IO;
using System.Linq;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using TorreDor.Host;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // The core play jobs from an app started as Unity starts it, driven through the views' own handlers.
    public class PlayJobTests
    {
        // From the title to the map, as a first start goes.
        private static IInjectionBinder StartOnTheMap()
        {
            // A new save, so the title's start leads through the story screen, which is escaped to
            // reach the map.
            var app = AppStart.StartApp(AppStart.NewSave());
            AppStart.Tap<IntroView>(view => view.StartGame());
            AppStart.Tap<StoryManagerView>(view => view.OnEsc());
            return app;
        }

        // Level 1 picked on the map and started: up to the board taking input.
        private static IInjectionBinder StartLevelOne(IInjectionBinder app)
        {
            AppStart.Tap<WorldMapView_New>(view => view.OnLevelClicked(0));
            AppStart.Tap<PreStartView>(view => view.OnStart());
            // The returned binder, not the app's, holds the round's models such as IGamePhases and
            // IBoard.
            return AppStart.WaitForBoard();
        }

        // One swap, the board's best, played as the player drags it; then waits for the board to take input again.
        private static void PlayAMove(IInjectionBinder game)
        {
            var phases = game.GetInstance<IGamePhases>();
            Move best = null;
            // BestMove is only tried once the phase check passes, so it runs only while the board
            // takes input. The loop advances one frame at a time, for at most 600 frames, until a
            // best move is found.
            for (var i = 0; i < 600 && (phases.currentType != PhaseType.ReceivingInput || (best = Headless.BestMove((ICrossContextInjectionBinder)game)) == null); i++)
            {
                Boot.Run(1);
            }
            // The tap on the origin, the drag flag and the drag pair come in the order a finger's
            // swap produces them.
            game.GetInstance<HandleTapInputSignal>().Dispatch(best.origin);
            game.GetInstance<ICurrentMove>().dragStarted = true;
            game.GetInstance<HandleDragInputSignal>().Dispatch(new PairData(best.origin, best.target));
            // The move resolves until the board takes input again, for at most 600 frames.
            for (var i = 0; i < 600 && phases.currentType != PhaseType.ReceivingInput; i++)
            {
                Boot.Run(1);
            }
        }

        // The pause screen's quit, confirmed on the surrender screen and the defeat screen closed: back to the map.
        private static void QuitFromPause()
        {
            AppStart.Tap<GameHUDView>(view => view.OnPause());
            AppStart.Tap<PauseView>(view => view.OnQuit());
            AppStart.Tap<SurrenderView>(view => view.OnClose());
            AppStart.Tap<DefeatView>(view => view.OnClose());
        }

        // A first start whose level 1 the host's player wins; its part ends once the results are up (it would close
        // them), with the new-puzzle popup over them closed.
        private static IInjectionBinder LevelOneWonByTheHostsPlayer()
        {
            // The loop below advances frames one at a time, up to 9000, until Victory is on the
            // stack.
            var app = AppStart.StartApp(AppStart.NewSave(), 60, true);
            for (var i = 0; i < 9000 && !app.GetInstance<IUIFlow>().screenStack.Contains("Victory"); i++)
            {
                Boot.Run(1);
            }
            UnityEngine.Object.Destroy(GameObject.Find("Player"));
            AppStart.Tap<GetNewPuzzleView>(view => view.OnCancel());
            return app;
        }

        [Fact]
        public void PickingALevelOnTheMapOpensItsStartScreen()
        {
            var app = StartOnTheMap();

            AppStart.Tap<WorldMapView_New>(view => view.OnLevelClicked(0));

            // Index 0 is level 1; the click sets the current level and opens the start screen.
            Assert.Equal(0, app.GetInstance<ILevelList>().currentLevelIndex);
            Assert.Contains("PreStart", app.GetInstance<IUIFlow>().screenStack);
        }

        // From the title to the map as a player back on a later day who has won the first levels: the day's login bonus
        // pops up over the map first and is closed.
        private static IInjectionBinder ReturningOnTheMap(int won)
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            for (var i = 0; i < won; i++)
            {
                // Levels below index won are marked won, with three stars and a score of 5000, set
                // directly instead of played.
                user.SetStars(i, 3);
                user.SetScore(i, 5000);
            }
            user.storyPlayedData.Add("1");
            AppStart.Tap<IntroView>(view => view.StartGame());
            AppStart.Tap<ContinousLoginBonusView>(view => view.OnClose());
            return app;
        }

        // A finger drawn sideways across the map by dx, then lifted.
        private static void DragAcrossTheMap(float dx)
        {
            // Finger 0 goes down at the origin with no target object and moves in two steps of
            // dx/2 across separate frames. It lifts at dx, so for dx -300 the points are 0, -150
            // and -300.
            FingerGestures.FingerDown(0, Vector2.zero, null);
            Boot.Run(1);
            FingerGestures.FingerMove(0, new Vector2(dx / 2f, 0f), null);
            Boot.Run(1);
            FingerGestures.FingerMove(0, new Vector2(dx, 0f), null);
            Boot.Run(1);
            FingerGestures.FingerUp(0, new Vector2(dx, 0f), null);
            // Sixty frames let the page turn finish before the page is read.
            Boot.Run(60);
        }

        [Fact]
        public void ADragAcrossTheMapTurnsToTheNextPageAndADragBackReturns()
        {
            var user = ReturningOnTheMap(4).GetInstance<IUser>();
            var map = UnityEngine.Object.FindObjectOfType<WorldMapView_New>();

            // A drag to the left (negative dx) turns to the next page. With four levels won, the
            // map moves from the page starting at level 1 to the one starting at level 13, and
            // currentMapStartLevel follows.
            DragAcrossTheMap(-300f);
            Assert.Equal(13, map.mapList.currentMap.GetComponent<WorldMapPath_New>().startLevel);
            Assert.Equal(13, user.currentMapStartLevel);

            // A drag to the right returns to the first page.
            DragAcrossTheMap(300f);
            Assert.Equal(1, map.mapList.currentMap.GetComponent<WorldMapPath_New>().startLevel);
            Assert.Equal(1, user.currentMapStartLevel);
        }

        [Fact]
        public void AThemePickedInTheThemeListTakesTheMapToThePageOfItsFirstLevel()
        {
            // Levels 1-11 won: both themes are reached (the second starts at level 11, index 10); the map is turned on to
            // its second page (levels 13-24, in the second theme).
            var app = ReturningOnTheMap(11);
            // The map is first moved to its second page, so the jump must bring it back.
            DragAcrossTheMap(-300f);

            AppStart.Tap<BottomAppHUDView>(view => view.OnJumpTheme());
            Assert.EndsWith("|ThemeJump", app.GetInstance<IUIFlow>().screenStack);
            var items = UnityEngine.Object.FindObjectOfType<ThemeJumpView>().themeScrollView.GetComponentsInChildren<ThemeItem>();
            // Theme items hold 0-based level indexes, sorted here because their order in the
            // scroll view is not assumed.
            Assert.Equal(new[] { 0, 10 }, items.Select(item => item.startLevel).OrderBy(level => level));
            AppStart.Tap<ThemeJumpView>(view => view.OnJumTo(Array.Find(items, item => item.startLevel == 0)));

            // The theme at index 0 lands on the page whose 1-based startLevel is 1.
            Assert.Equal(1, UnityEngine.Object.FindObjectOfType<WorldMapView_New>().mapList.currentMap.GetComponent<WorldMapPath_New>().startLevel);
            Assert.Equal(1, app.GetInstance<IUser>().currentMapStartLevel);
        }

        [Fact]
        public void APreBoostPickedOnTheStartScreenIsPaidInCoinsWhenTheLevelStarts()
        {
            // Level 1's first pre-boost (three more moves) costs 100 coins; the coins are given before the map, which opens
            // level 1's start screen by itself on a first start.
            var app = AppStart.StartApp(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            // Coins are read after this change, so the check below depends only on the pre-boost's
            // price.
            user.HandleCoin(0, 1000);
            var coins = user.coin;
            AppStart.Tap<IntroView>(view => view.StartGame());
            AppStart.Tap<StoryManagerView>(view => view.OnEsc());
            AppStart.Tap<WorldMapView_New>(view => view.OnLevelClicked(0));

            // buffItemController[0] is the first pre-boost, picked through its own GameObject.
            AppStart.Tap<PreStartView>(view => view.OnClickBuffItem(view.buffItemController[0].gameObject));
            AppStart.Tap<PreStartView>(view => view.OnStart());
            AppStart.WaitForBoard();

            // The price is taken by the time the board is up, so the balance read before the title
            // drops by exactly 100.
            Assert.Equal(coins - 100, user.coin);
            // The round records the picked pre-boost under key 101.
            Assert.True(app.GetInstance<IRoundStats>().prestartItems.ContainsKey("101"));
        }

        [Fact]
        public void APreBoostDearerThanTheCoinsHeldIsNotPickedAndTheCoinShopIsOffered()
        {
            var app = StartOnTheMap();
            var user = app.GetInstance<IUser>();
            // Precondition: a new save holds fewer coins than the 100 the first pre-boost costs.
            Assert.True(user.coin < 100);
            AppStart.Tap<WorldMapView_New>(view => view.OnLevelClicked(0));

            AppStart.Tap<PreStartView>(view => view.OnClickBuffItem(view.buffItemController[0].gameObject));

            Assert.False(UnityEngine.Object.FindObjectOfType<PreStartView>().buffItemController[0].isSelected);
            Assert.EndsWith("|Common", app.GetInstance<IUIFlow>().screenStack);
            // The shared confirm dialog's description equals the localized text for
            // code_noenough_coin.
            Assert.Equal(app.GetInstance<ILocalizationService>().GetText("code_noenough_coin"), app.GetInstance<ICommonConfirm>().descLabel);
        }

        [Fact]
        public void AGoldLuckyBonusDrawsOnlyGoldBuffsWhenAPickedBuffRulesOneOut()
        {
            // With buff 10005 picked, 11027 is never drawn; its weight is not in the roll either, so a gold draw cannot
            // fall through to the first (silver) entry.
            var app = AppStart.StartApp(AppStart.NewSave());
            var dice = app.GetInstance<IDiceBuffDic>();
            // Three bonus entries, each of weight 50: buff 101 with rare_type 1, and 11027 and 103
            // with rare_type 3.
            dice.UpdateBonus(Alsanor.Foundation.Json.JSON.Deserialize("{\"content\":[{\"buff_id\":101,\"weight\":50,\"rare_type\":1},"
                + "{\"buff_id\":11027,\"weight\":50,\"rare_type\":3},{\"buff_id\":103,\"weight\":50,\"rare_type\":3}]}"));

            for (var i = 0; i < 40; i++)
            {
                // Forty draws with 10005 passed as picked must each be 103, the only gold entry
                // left once 11027 is ruled out. A draw that reached 101 or 11027 fails the test.
                Assert.Equal(103, dice.GetRandomBonusBuff(true, false, false, new[] { 10005 }).item_id);
            }
        }

        [Fact]
        public void StartingALevelSpendsEnergyAndBuildsTheBoard()
        {
            var app = StartOnTheMap();
            // Energy is read on the map, before the level is started.
            var energy = app.GetInstance<IUser>().energy;

            var game = StartLevelOne(app);

            // Only a drop is asserted, not its size.
            Assert.True(app.GetInstance<IUser>().energy < energy);
            Assert.Equal(PhaseType.ReceivingInput, game.GetInstance<IGamePhases>().currentType);
        }

        [Fact]
        public void PauseHoldsTheRoundAndQuitGoesBackToTheMap()
        {
            var app = StartOnTheMap();
            var game = StartLevelOne(app);

            AppStart.Tap<GameHUDView>(view => view.OnPause());
            // Pausing sets the phase to Pausing and puts Pause on the screen stack.
            Assert.Equal(PhaseType.Pausing, game.GetInstance<IGamePhases>().currentType);
            Assert.Contains("Pause", app.GetInstance<IUIFlow>().screenStack);

            AppStart.Tap<PauseView>(view => view.OnQuit());
            AppStart.Tap<SurrenderView>(view => view.OnClose());
            AppStart.Tap<DefeatView>(view => view.OnClose());
            Assert.Contains("WorldMap", app.GetInstance<IUIFlow>().screenStack);
        }

        [Fact]
        public void AQuitAfterAMoveTakesALifeAtOnceAndTheNextStartTakesNoSecond()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartOnMap(save);
            var user = app.GetInstance<IUser>();
            // Lives are read before the round; the move played below is what makes the quit count
            // as a played round.
            var lives = user.lives;
            PlayAMove(StartLevelOne(app));

            QuitFromPause();

            Assert.Equal(lives - 1, user.lives);
            // The test expects lastMatchAt to be 0 after the quit, and the restart below to leave
            // lives unchanged.
            Assert.Equal(0, user.lastMatchAt);
            // A new start over the same save still has one life fewer, not two.
            Assert.Equal(lives - 1, AppStart.StartApp(save).GetInstance<IUser>().lives);
        }

        [Fact]
        public void ALaterLevelPlayedAfterLevelOneRefillsItsOwnBoard()
        {
            var app = AppStart.StartOnMap(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            // Levels 1 to 4 are won so that level 5 (index 4) can be opened after level 1's round.
            for (var i = 0; i < 4; i++)
            {
                user.SetStars(i, 3);
                user.SetScore(i, 5000);
            }
            PlayAMove(StartLevelOne(app));
            QuitFromPause();
            IInjectionBinder game = null;
            // Errors logged while level 5 starts and plays a move are collected; an empty string
            // means none.
            var errors = AppStart.ErrorsWhile(() =>
            {
                // Level 5 is larger than level 1.
                AppStart.Tap<WorldMapView_New>(view => view.OnLevelClicked(4));
                AppStart.Tap<PreStartView>(view => view.OnStart());
                game = AppStart.WaitForBoard();
                PlayAMove(game);
            });

            Assert.Equal("", errors);
            // Moves count from the new round: one move played on level 5, and none carried over
            // from level 1.
            Assert.Equal(1, game.GetInstance<IRound>().moves);
            Assert.Equal(PhaseType.ReceivingInput, game.GetInstance<IGamePhases>().currentType);
        }

        [Fact]
        public void WinningLevelOneSavesStarsAndScoreAndReturnsToTheMap()
        {
            // The host's player wins level 1, and the run ends with a quit request on the engine.
            var app = AppStart.StartApp(AppStart.NewSave(), 9000, true);

            Assert.True(Engine.quitRequested);
            var user = app.GetInstance<IUser>();
            Assert.InRange(user.GetStars(0), 1, 3);
            Assert.True(user.GetScore(0) > 0);
            // maxLevelIndex is 1 after index 0 is won.
            Assert.Equal(1, user.maxLevelIndex);
            Assert.Contains("WorldMap", app.GetInstance<IUIFlow>().screenStack);
        }

        [Fact]
        public void NextAfterTheFirstWinAndItsNewPuzzlePopupOpensTheNextLevelsStart()
        {
            var app = LevelOneWonByTheHostsPlayer();
            var flow = app.GetInstance<IUIFlow>();
            // The results are open over the game, with Victory and ScoreRank on top of Game.
            Assert.Equal("Game|Victory|ScoreRank", flow.screenStack);

            AppStart.Tap<VictoryView>(view => view.OnNext());
            // The level won opened a companion: it is shown first, then the map opens the next level.
            AppStart.Tap<AvatarUnlockView>(view => view.OnCancel());
            Boot.Run(120);

            Assert.EndsWith("|PreStart", flow.screenStack);
            // Index 1, level 2, is the level now opened.
            Assert.Equal(1, app.GetInstance<ILevelList>().currentLevelIndex);
        }

        [Fact]
        public void ALevelWonAfterTheFirstWinStartsOneRoundAndPaysItsCoinsOnce()
        {
            var app = LevelOneWonByTheHostsPlayer();
            var flow = app.GetInstance<IUIFlow>();
            var user = app.GetInstance<IUser>();
            AppStart.Tap<VictoryView>(view => view.OnClose());
            AppStart.Tap<AvatarUnlockView>(view => view.OnCancel());
            // Levels 2 and 3 (indexes 1 and 2) are starred so that level 4, index 3, is open.
            user.SetStars(1, 3);
            user.SetStars(2, 3);
            var rounds = 0;
            // Counts each StartGameSignal dispatch from here on, to show that level 4 starts
            // exactly one round.
            app.GetInstance<StartGameSignal>().AddListener(() => rounds++);
            // Coins are read before level 4, so the rise can be matched to the award shown.
            var coins = user.coin;

            // Level 4, started from the map, is won: its start screens and results are made anew.
            AppStart.Tap<WorldMapView_New>(view => view.OnLevelClicked(3));
            AppStart.Tap<PreStartView>(view => view.OnStart());
            var game = AppStart.WaitForBoard();
            // At most 25 moves, stopping once Victory is on the stack.
            for (var i = 0; i < 25 && !flow.screenStack.Contains("Victory"); i++)
            {
                PlayAMove(game);
            }
            var award = 0;
            // The award is read from the results screen's total coin label inside Tap.
            AppStart.Tap<VictoryView>(view => award = int.Parse(view.totalCoinLabel.text));

            Assert.Equal(1, rounds);
            Assert.Equal("Game|Victory|ScoreRank", flow.screenStack);
            // Coins rose by the shown award once, not twice.
            Assert.Equal(coins + award, user.coin);
        }

        [Fact]
        public void FriendPointsUnlockTheGatedLevelAndTheUnlockIsSaved()
        {
            var app = StartOnTheMap();
            var user = app.GetInstance<IUser>();
            // Levels 1 to 9 are won, so level 10 is next and its gate shows on the map.
            for (var i = 0; i < 9; i++)
            {
                user.SetScore(i, 5000);
                user.SetStars(i, 3);
            }
            // 40 points against the 30 the gate asks, so 10 remain afterwards.
            user.friendPoint = 40;

            // Level 10 is locked (level_lock: 30 friend points or 300 coins): its node on the map is the gate.
            AppStart.Tap<WorldMapLevelLockView>(node => node.GetComponentInParent<WorldMapPath_New>().OnLevelLockClicked(node));
            // The gate node's click goes through its parent map path's handler and opens the
            // LevelUnlock screen.
            Assert.Contains("LevelUnlock", app.GetInstance<IUIFlow>().screenStack);
            AppStart.Tap<LevelUnlockView>(view => view.UnlockWithFriendPoint());
            AppStart.Tap<LevelUnlockView>(view => view.ConfirmUnlockWithFriendPoint());
            Boot.Run(120);

            // max_lock_level records level 10 as unlocked.
            Assert.Equal(10, user.max_lock_level);
            Assert.Equal(10, user.friendPoint);
            Assert.Contains("PreStart", app.GetInstance<IUIFlow>().screenStack);
            // Read back from disk, so the unlock was saved and not only held in memory.
            Assert.Equal(10, app.GetInstance<IUserDataService>().LoadFromDisk().GetInt("max_lock_level", 0));
        }

        [Fact]
        public void TheChargedCompanionsSkillActsOnTheBoard()
        {
            var app = StartOnTheMap();
            // A fixed board, on which the companion is charged before the level is won.
            Alsanor.Utils.SeededRandom.Init(3);
            // Started after the seed above, so the board comes out the same each run and its moves
            // can charge the companion within three.
            var game = StartLevelOne(app);
            var companion = game.GetInstance<ICompanion>();
            var phases = game.GetInstance<IGamePhases>();
            // Gems the player's swaps dissolve charge it (level 1: 10).
            for (var move = 0; move < 3 && companion.state != CompanionState.Ready; move++)
            {
                // Up to three moves, the loop stopping once the companion is Ready.
                PlayAMove(game);
            }
            Assert.Equal(CompanionState.Ready, companion.state);

            AppStart.Tap<CompanionView>(view => view.OnActivate());
            Assert.Equal(CompanionState.Activated, companion.state);
            AppStart.Tap<CompanionView>(view => view.OnActivateSkill());
            // The skill resolves until the board takes input again, for at most 600 frames.
            for (var i = 0; i < 600 && phases.currentType != PhaseType.ReceivingInput; i++)
            {
                Boot.Run(1);
            }

            Assert.Equal(1, app.GetInstance<IRoundStats>().companionUsed);
            // Once used, the companion is back to None.
            Assert.Equal(CompanionState.None, companion.state);
        }

        // Level 1 (its stage item: the TileClear boost, skill 101 at 30 diamonds) from the map, to its boosts bar's first button tapped.
        private static IInjectionBinder TapTheFirstBoost(IInjectionBinder app)
        {
            var game = StartLevelOne(app);
            // Level 1's tutorial step first: a tap on the board goes on.
            var cell = UnityEngine.Object.FindObjectsOfType<TouchIndex>()[0];
            // Any board cell will do; the first TouchIndex found is pressed and released on its
            // own object.
            FingerGestures.FingerDown(0, Vector2.zero, cell.gameObject);
            FingerGestures.FingerUp(0, Vector2.zero, cell.gameObject);
            // The boosts bar's child named 1 is its first button.
            AppStart.Tap<BoostsView>(view => view.TriggerBoost(view.transform.Find("1").gameObject));
            return game;
        }

        [Fact]
        public void ABoostNotOwnedIsBoughtWithDiamondsOnTheBoardAndSaved()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartOnMap(save);
            var user = app.GetInstance<IUser>();
            // Diamonds are set to exactly 100 by adding the difference; the boost costs 30,
            // leaving 70.
            user.HandleCurrency(100 - user.currency, false, "test");

            var game = TapTheFirstBoost(app);
            Assert.Contains("BoostPurchase", app.GetInstance<IUIFlow>().screenStack);
            AppStart.Tap<BoostPurchaseView>(view => view.OnPurchase());

            Assert.Equal(70, user.currency);
            Assert.Equal(1, user.boosts[BoostType.TileClear].amount);
            // The purchase screen is closed and only the game screens remain.
            Assert.Equal("Game|GameHUD", app.GetInstance<IUIFlow>().screenStack);
            // On the board again, the bought boost is taken up at once (its bubble shown, the board awaiting its tile).
            Assert.Equal(BoostType.TileClear, game.GetInstance<IBoost>().type);
            Assert.Equal(PhaseType.ActivatingBoost, game.GetInstance<IGamePhases>().currentType);
            // A fresh start over the save reads the same diamonds and boost count.
            var again = AppStart.StartApp(save).GetInstance<IUser>();
            Assert.Equal(70, again.currency);
            Assert.Equal(1, again.boosts[BoostType.TileClear].amount);
        }

        [Fact]
        public void ABoostDearerThanTheDiamondsHeldSendsToTheDiamondShopAndBuysNothing()
        {
            var app = AppStart.StartOnMap(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            // 10 diamonds, fewer than the boost's 30.
            user.HandleCurrency(10 - user.currency, false, "test");

            TapTheFirstBoost(app);
            AppStart.Tap<BoostPurchaseView>(view => view.OnPurchase());

            // The diamond shop is pushed on top and nothing is bought.
            Assert.EndsWith("|AddCurrency", app.GetInstance<IUIFlow>().screenStack);
            Assert.Equal(10, user.currency);
            Assert.Equal(0, user.boosts[BoostType.TileClear].amount);
        }

        [Fact]
        public void AnOwnedBoostTappedOnATileClearsItAndIsUsedUp()
        {
            var app = AppStart.StartOnMap(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            user.boosts[BoostType.TileClear].amount = 1;
            var game = TapTheFirstBoost(app);
            var board = game.GetInstance<IBoard>();
            var phases = game.GetInstance<IGamePhases>();
            // creationIndex identifies the item at cell 30 on the items layer. A different value
            // later means the tile was cleared and the cell refilled.
            var creationIndex = board.GetItemAt(LayerId.Items, 30).creationIndex;
            Assert.Equal(PhaseType.ActivatingBoost, phases.currentType);

            // Tapping cell 30 while a boost is activating aims the boost at that cell.
            game.GetInstance<HandleTapInputSignal>().Dispatch(30);
            for (var i = 0; i < 600 && phases.currentType != PhaseType.ReceivingInput; i++)
            {
                Boot.Run(1);
            }

            Assert.NotEqual(creationIndex, board.GetItemAt(LayerId.Items, 30).creationIndex);
            Assert.Equal(0, user.boosts[BoostType.TileClear].amount);
            // The round counts one use of the boost.
            Assert.Equal(1, app.GetInstance<IRoundStats>().boostsUsed[BoostType.TileClear]);
        }

        // A stage item whose skill is a companion's (skill 8, BombClassic) is used up as the other boosts are.
        [Fact]
        public void AnOwnedCompanionBoostPlayedOnATileIsUsedUp()
        {
            var app = AppStart.StartOnMap(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            // Level 1's config is changed in place before the round starts, so its first stage
            // item becomes item 8.
            app.GetInstance<ICustomLevelDic>().GetItemByLevel(0).stageItem[0].item_id = 8;
            user.boosts[BoostType.BombClassic].amount = 1;
            var game = TapTheFirstBoost(app);
            Assert.Equal(BoostType.BombClassic, game.GetInstance<IBoost>().type);

            game.GetInstance<HandleTapInputSignal>().Dispatch(30);
            // Thirty frames let the boost play out before the counts are read.
            Boot.Run(30);

            Assert.Equal(0, user.boosts[BoostType.BombClassic].amount);
            Assert.Equal(1, app.GetInstance<IRoundStats>().boostsUsed[BoostType.BombClassic]);
        }
    }
}
