using System;
using System.Collections.Generic;
using System.IO;
using Alsanor.Foundation.Json;
using Alsanor.Utils;
using Entitas;
using strange.extensions.injector.api;
using TorreDor.Host;
using Xunit;

namespace TorreDor.Tests
{
    // The headless game is one app per process (static engine state, the shared random numbers), so its tests run alone.
    [CollectionDefinition("Headless game", DisableParallelization = true)]
    public class HeadlessGameCollection
    {
    }

    // The board rules through the game's own input signals, commands and phase systems, on a 5x5 level with fixed colours.
    // The board is hex columns, odd columns half a cell higher: an even column x touches (x+1, y) and (x+1, y+1), an odd
    // one (x+1, y-1) and (x+1, y). Connected gems of one colour dissolve from 4 (settings comboMinLength), 5 make a
    // bullet (comboBulletLength) in the swapped cell (CreateSuperGemsSystem). The bottom row's even columns are not on the board.
    [Collection("Headless game")]
    public class BoardTests : IDisposable
    {
        private string[] colors = { "30330", "01023", "22123", "13230", "01323" };
        private string extra = "";
        private int position = 28;
        private bool tapTarget;

        private Headless headless;
        private IBoard board;
        private IRound round;
        private Entity originItem;
        private Entity targetItem;
        private ItemTypeId sideType;
        private string[] types = { "*****", "*****", "*****", "*****", "*****" };

        [Fact]
        public void SwapMakingFourInARowDissolvesThemAndRefillsTheBoard()
        {
            // (2,3) colour 2 and (3,3) colour 3 swap: column 3 rows 1-4 turn 2.
            PlaySwap(2, 3, 3, 3);

            Assert.Equal(1, round.moves);
            Assert.True(game.GetInstance<IObjectives>().GetColorCount(ColorId.Color2) >= 4);
            var combos = new List<Combo>();
            game.GetInstance<IFindCombosHelper>().Execute(combos, board.allIndices, false);
            Assert.Empty(combos);
            foreach (var index in board.allIndices)
            {
                var offBoard = board.IsInvisible(index) || board.GetItemAt(LayerId.Fields, index).HasComponent(CId.Invisible);
                Assert.True(offBoard || !board.GetItemAt(LayerId.Items, index).HasComponent(CId.Empty), "empty cell " + index);
            }
        }

        [Fact]
        public void SwapMakingNoComboIsReverted()
        {
            // (0,1) colour 0 and (1,1) colour 1 swap: no four connected.
            PlaySwap(0, 1, 1, 1);

            Assert.Equal(0, round.moves);
            Assert.Same(originItem, board.GetItemAt(LayerId.Items, board.GetIndex(0, 1)));
            Assert.Same(targetItem, board.GetItemAt(LayerId.Items, board.GetIndex(1, 1)));
            Assert.Equal(ColorId.Color0, originItem.GetComponent<ItemColor>(CId.ItemColor).id);
            Assert.Equal(ColorId.Color1, targetItem.GetComponent<ItemColor>(CId.ItemColor).id);
        }

        [Fact]
        public void SwapMakingFiveConnectedCreatesABullet()
        {
            // (1,2) colour 2 and (2,2) colour 1 swap: (2,2) joins (2,3), (3,1), (3,2) and (3,4).
            PlaySwap(1, 2, 2, 2);

            Assert.Equal(1, round.moves);
            Assert.Equal(1, app.GetInstance<IRoundStats>().bulletsCreated);
            Assert.Single(board.FindItemsWithComponent(LayerId.Items, CId.ItemType),
                item => item.GetComponent<ItemType>(CId.ItemType).id == ItemTypeId.Bullet);
        }

        [Fact]
        public void AComboBesideAnObstacleHitsItAndItGoes()
        {
            // A viral item (one hitpoint, hit by its neighbours) at (4,2), beside (3,2) and (3,3) of the dissolving column.
            types[2] = "****V";
            PlaySwap(2, 3, 3, 3);

            Assert.Equal(ItemTypeId.Viral, sideType);
            Assert.DoesNotContain(board.FindItemsWithComponent(LayerId.Items, CId.ItemType),
                item => item.GetComponent<ItemType>(CId.ItemType).id == ItemTypeId.Viral);
        }

        [Fact]
        public void AComboBesideTheBossHitsIt()
        {
            // The boss (pivot "$" at (1,2), parts "%" south-west, south and south-east) beside the dissolving column 3: the
            // combo's four gems take four of its twenty hitpoints (the Boss goal) in one hit.
            types[2] = "%$%**";
            types[3] = "*%***";
            extra = "\"typeWinningConditions\":{\"Boss\":20},\"bossName\":\"Boss\",";
            PlaySwap(2, 3, 3, 3);

            var objectives = game.GetInstance<IObjectives>();
            Assert.Equal(4, objectives.GetTypeCount(ItemTypeId.Boss));
            Assert.Equal(1, objectives.GetTypeCount(ItemTypeId.BossHit));
        }

        [Fact]
        public void AfterAMoveAClimberClimbsUpACell()
        {
            // A climber at (1,2) takes the place of the gem above it once the move is over.
            types[2] = "*c***";
            PlaySwap(2, 3, 3, 3);

            var climber = board.GetItemAt(LayerId.Items, board.GetIndex(1, 1));
            Assert.Equal(ItemTypeId.Climber, climber.GetComponent<ItemType>(CId.ItemType).id);
            Assert.Empty(game.GetInstance<IClimber>().climbersReachedTop);
        }

        [Fact]
        public void TwoSpecialsSwappedTogetherBothGoOff()
        {
            // A bomb at (1,1) swapped with a bullet at (2,1) by a tap on each: no combo, yet both are always swappable.
            types[1] = "*bs**";
            tapTarget = true;
            PlaySwap(1, 1, 2, 1);

            Assert.Equal(1, round.moves);
            var objectives = game.GetInstance<IObjectives>();
            Assert.Equal(1, objectives.GetTypeCount(ItemTypeId.Bomb));
            Assert.Equal(1, objectives.GetTypeCount(ItemTypeId.Bullet));
            Assert.DoesNotContain(board.FindItemsWithComponent(LayerId.Items, CId.ItemType),
                item => item.GetComponent<ItemType>(CId.ItemType).id == ItemTypeId.Bomb || item.GetComponent<ItemType>(CId.ItemType).id == ItemTypeId.Bullet);
        }

        [Fact]
        public void AComboBesideTheBossOfLevel27PlayedFromTheMapHitsIt()
        {
            // Level 27's boss (pivot at (1,2), parts south-west, south and south-east) beside column 3, which the swap of
            // (2,3) and (3,3) turns to four of colour 2: their dissolving hits the boss, for the Boss goal.
            StartFromTheMap(26, user => { });
            var game = AppStart.WaitForBoard();
            board = game.GetInstance<IBoard>();
            Assert.Equal("Boss", game.GetInstance<ILevel>().bossName);
            game.GetInstance<HandleTapInputSignal>().Dispatch(board.GetIndex(2, 3));
            game.GetInstance<ICurrentMove>().dragStarted = true;
            game.GetInstance<HandleDragInputSignal>().Dispatch(new PairData(board.GetIndex(2, 3), board.GetIndex(3, 3)));
            Boot.Run(300);

            var objectives = game.GetInstance<IObjectives>();
            Assert.True(objectives.GetTypeCount(ItemTypeId.BossHit) >= 1);
            Assert.True(objectives.GetTypeCount(ItemTypeId.Boss) >= 4);
        }

        [Fact]
        public void AClimberAtTheTopIsClearedForDiamondsOnItsContinueScreenAndTheRoundGoesOn()
        {
            // Level 28's climber at (1,1) (of a colour that never spawns, so no cascade takes it) has the spawner row
            // above it, whose cells hold the empty items refills leave there: after a move it has reached the top. The
            // player has 100 diamonds and revived before (so the continue is paid for).
            var app = StartFromTheMap(27, player =>
            {
                player.HandleCurrency(100, false, "test");
                player.reviveTimes = 1;
            });
            var user = app.GetInstance<IUser>();
            var game = AppStart.WaitForBoard();
            var diamonds = user.currency;
            board = game.GetInstance<IBoard>();
            game.GetInstance<HandleTapInputSignal>().Dispatch(board.GetIndex(2, 3));
            game.GetInstance<ICurrentMove>().dragStarted = true;
            game.GetInstance<HandleDragInputSignal>().Dispatch(new PairData(board.GetIndex(2, 3), board.GetIndex(3, 3)));

            AppStart.Tap<ClimberContinueView>(view => view.OnBuyContinue());
            Boot.Run(90);

            Assert.Equal(diamonds - app.GetInstance<IBoostsConfig>().climberContinuePrice, user.currency);
            Assert.Empty(game.GetInstance<IClimber>().climbersReachedTop);
            Assert.Equal(PhaseType.ReceivingInput, game.GetInstance<IGamePhases>().currentType);
            Assert.Equal("Game|GameHUD", app.GetInstance<IUIFlow>().screenStack);
        }

        // On the map, a player who has won the levels before the shipped level at index starts it from its node; returns
        // the app's binder.
        private static IInjectionBinder StartFromTheMap(int index, Action<IUser> arrange)
        {
            var app = AppStart.StartOnMap(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            for (var i = 0; i < index; i++)
            {
                user.SetStars(i, 3);
                user.SetScore(i, 5000);
            }
            arrange(user);
            AppStart.Tap<WorldMapView_New>(view => view.OnLevelClicked(index));
            AppStart.Tap<PreStartView>(view => view.OnStart());
            return app;
        }

        // Starts the app, adds the test level to the level list as the config mapping adds level files, starts its round
        // and plays a swap as the board view does (a tap on the origin, then a drag to the target or a tap on it), ticking
        // until the board takes input again.
        private void PlaySwap(int originX, int originY, int targetX, int targetY)
        {
            Boot.Setup(Path.Combine(Path.GetTempPath(), "torredor-board-tests"));
            headless = Headless.Start();
            var levels = app.GetInstance<ILevelList>();
            levels.UpdateLevelUnit(JSON.Deserialize(LevelJson()));
            var levelIndex = -1;
            for (var i = 0; i < levels.levels.Count; i++)
            {
                levelIndex = levels.levels[i].name == "board_test" ? i : levelIndex;
            }
            SeededRandom.Init(5);
            headless.StartRound(levelIndex);

            board = game.GetInstance<IBoard>();
            round = game.GetInstance<IRound>();
            var phases = game.GetInstance<IGamePhases>();
            Assert.Equal(PhaseType.ReceivingInput, phases.currentType);
            var origin = board.GetIndex(originX, originY);
            var target = board.GetIndex(targetX, targetY);
            originItem = board.GetItemAt(LayerId.Items, origin);
            targetItem = board.GetItemAt(LayerId.Items, target);
            sideType = board.GetItemAt(LayerId.Items, board.GetIndex(4, 2)).GetComponent<ItemType>(CId.ItemType).id;

            game.GetInstance<HandleTapInputSignal>().Dispatch(origin);
            if (tapTarget)
            {
                game.GetInstance<HandleTapInputSignal>().Dispatch(target);
            }
            else
            {
                game.GetInstance<ICurrentMove>().dragStarted = true;
                game.GetInstance<HandleDragInputSignal>().Dispatch(new PairData(origin, target));
            }
            Assert.NotEqual(PhaseType.ReceivingInput, phases.currentType);
            for (var step = 0; step < 3000 && phases.currentType != PhaseType.ReceivingInput; step++)
            {
                headless.Tick();
            }
            Assert.Equal(PhaseType.ReceivingInput, phases.currentType);
        }

        // The level in the level file format: spawners on the top row, gems of the fixed colours everywhere else.
        private string LevelJson()
        {
            var none = Grid("-----");
            var random = Grid("?????");
            var zero = Grid("00000");
            var layer = ",\"colors\":" + random + ",\"hitpoints\":" + zero + ",\"options\":" + random + "}";
            return "{\"content\":{\"9999\":{\"n\":" + position + ",\"id\":\"T0027\",\"name\":\"board_test\",\"width\":5,\"height\":5,\"maxMoves\":20,"
                + "\"energy\":1,\"colorWinningConditions\":[{\"colors\":[0],\"amount\":100}],\"starThresholds\":[1000,2000,3000],"
                + "\"colorSpawningOrder\":[0,1,2,3]," + extra + "\"companionRequiredCharge\":10,\"blockEdges\":" + zero + ",\"layers\":{"
                + "\"fields\":{\"types\":[\"AAAAA\",\"OOOOO\",\"OOOOO\",\"OOOOO\",\"OOOOO\"]" + layer
                + ",\"items\":{\"types\":[\"" + string.Join("\",\"", types) + "\"]" + ",\"colors\":[\"" + string.Join("\",\"", colors) + "\"],\"hitpoints\":" + zero
                + ",\"options\":" + random + "},\"covers\":{\"types\":" + none + layer + "}}}}";
        }

        private static string Grid(string row)
        {
            return "[\"" + string.Join("\",\"", new[] { row, row, row, row, row }) + "\"]";
        }

        private ICrossContextInjectionBinder app
        {
            get { return headless.app; }
        }

        private ICrossContextInjectionBinder game
        {
            get { return headless.game; }
        }

        public void Dispose()
        {
            if (headless != null)
            {
                if (headless.gameView != null)
                {
                    app.GetInstance<RemoveGameSignal>().Dispatch();
                }
                headless.Stop();
            }
        }
    }
}
