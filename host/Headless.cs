// The headless driver: what a headless run does around HeadlessAppView and HeadlessGameView. It starts the app
// context, applies the loaded configs to the models, then plays a level: it creates the game view, ticks the
// frames, sends StartGameSignal and plays the swaps the board offers until the round is won or lost.
using System;
using System.Collections.Generic;
using System.IO;
using Alsanor.Utils.Math;
using strange.extensions.injector.api;
using UnityEngine;

namespace TorreDor.Host
{
    public class Headless
    {
        public const float FRAME = 1f / 30f;

        public HeadlessAppView appView { get; private set; }
        public HeadlessGameView gameView { get; private set; }

        public ICrossContextInjectionBinder app
        {
            get { return appView.context.injectionBinder; }
        }

        public ICrossContextInjectionBinder game
        {
            get { return gameView.context.injectionBinder; }
        }

        // What a round came to.
        public class Result
        {
            public int levelIndex;
            public int levelNum;
            public int maxMoves;
            public int moves;
            public int steps;
            public PhaseType phase;
            public RoundStats.Result? result;
            public int stars;
            public int score;

            public bool won
            {
                get { return result == RoundStats.Result.Won; }
            }

            public bool lost
            {
                get { return phase == PhaseType.Losing || result == RoundStats.Result.Lost; }
            }

            public override string ToString()
            {
                return "level " + levelNum + " (index " + levelIndex + "): " + (won ? "WON" : lost ? "LOST" : "NOT ENDED")
                    + " after " + moves + "/" + maxMoves + " moves, phase " + phase + ", stars " + stars + ", score " + score;
            }
        }

        // Starts the headless app (after Boot.Setup, which points Resources at the shipped data). The config service
        // reads ../../configs/NAME.json from the working directory, so the working directory is set to host/bin
        // first (or to the folder given).
        public static Headless Start(string bin = null)
        {
            bin = bin ?? Path.Combine(Boot.RepoRoot(), "host", "bin");
            Directory.CreateDirectory(bin);
            Directory.SetCurrentDirectory(bin);

            var headless = new Headless();
            headless.appView = new HeadlessAppView();
            headless.appView.Awake();
            headless.ApplyConfigs();
            headless.app.injector.Inject(ModelInstance.Instance);
            return headless;
        }

        // Ends the app context, so that a later Start makes a new one instead of joining this one.
        public void Stop()
        {
            appView.context.OnRemove();
        }

        // The configs the headless service loaded, applied to the models by the app's own mapping (ConfigService).
        private void ApplyConfigs()
        {
            var loaded = (HeadlessConfigService)app.GetInstance<IConfigService>();
            var mapping = new GameObject("ConfigService").AddComponent<ConfigService>();
            app.injector.Inject(mapping);
            foreach (var config in loaded.configs)
            {
                mapping.UpdateConfigJson(config.Key, config.Value);
            }
            UnityEngine.Object.Destroy(mapping.gameObject);
            Console.WriteLine("HEADLESS : applied " + loaded.configs.Count + " configs, " + app.GetInstance<ILevelList>().levels.Count + " levels");
        }

        // Starts the round of the level at index as the game does: creates the game view, ticks the frames the
        // objectives banner shows while the initial board renders, then sends StartGameSignal as the banner hides.
        // Returns the frames ticked.
        public int StartRound(int index)
        {
            app.GetInstance<ILevelList>().currentLevelIndex = index;
            gameView = new HeadlessGameView();
            gameView.Awake();
            game.GetInstance<AddViewComponentSignal>().AddListener(GiveView);

            var level = game.GetInstance<ILevel>();
            Console.WriteLine("HEADLESS : level " + level.levelNum + " (index " + index + "), " + level.width + "x" + level.height
                + ", " + game.GetInstance<IRound>().maxMoves + " moves");

            var bannerFrames = (int)(app.GetInstance<ISettings>().objectivesBannerVisibleDuration / FRAME) + 1;
            for (var step = 0; step < bannerFrames; step++)
            {
                Tick();
            }
            Console.WriteLine("HEADLESS : start game");
            app.GetInstance<StartGameSignal>().Dispatch();
            return bannerFrames;
        }

        // Plays the level at index until the round ends or maxSteps frames have run, then removes the game.
        public Result PlayLevel(int index, int maxSteps)
        {
            RoundStats.Result? ended = null;
            Action onEnded = () => ended = app.GetInstance<IRoundStats>().result;
            var gameEnded = app.GetInstance<GameEndedSignal>();
            gameEnded.AddListener(onEnded);

            var res = new Result { levelIndex = index };
            res.steps = StartRound(index);
            var round = game.GetInstance<IRound>();
            var phases = game.GetInstance<IGamePhases>();
            res.levelNum = game.GetInstance<ILevel>().levelNum;
            res.maxMoves = round.maxMoves;

            var lastHurrah = false;
            for (; res.steps < maxSteps && ended == null && phases.currentType != PhaseType.Losing; res.steps++)
            {
                Tick();
                if (phases.currentType == PhaseType.Winning && !lastHurrah)
                {
                    lastHurrah = true;
                    Console.WriteLine("HEADLESS : won, last hurrah");
                    app.GetInstance<StartLastHurrahSignal>().Dispatch();
                }
                else if (phases.currentType == PhaseType.ReceivingInput && !PlayMove(round.moves + 1))
                {
                    break;
                }
            }

            res.phase = phases.currentType;
            res.moves = round.moves;
            res.result = ended;
            var stats = app.GetInstance<IRoundStats>();
            res.stars = ended == null ? 0 : stats.stars;
            res.score = ended == RoundStats.Result.Won ? stats.score : game.GetInstance<IScore>().amount;
            Console.WriteLine("HEADLESS : " + res);

            gameEnded.RemoveListener(onEnded);
            app.GetInstance<RemoveGameSignal>().Dispatch();
            return res;
        }

        // One frame: the game's ticker and frame update (what the tick service raises), then the engine's frame
        // (Loom, coroutines).
        public void Tick()
        {
            app.GetInstance<ITimeTicker>().Update(FRAME);
            app.GetInstance<IGameFrameUpdate>().OnGameFrameUpdate(FRAME);
            Engine.Tick(FRAME);
        }

        // Finds the swap the board offers that matches the most items and plays it as the board view would: a tap
        // on the origin, then a drag to the target.
        public bool PlayMove(int number)
        {
            var best = BestMove(game);
            if (best == null)
            {
                Console.WriteLine("HEADLESS : no possible move");
                return false;
            }
            Console.WriteLine("HEADLESS : move " + number + ": " + best.origin + " -> " + best.target);
            game.GetInstance<HandleTapInputSignal>().Dispatch(best.origin);
            game.GetInstance<ICurrentMove>().dragStarted = true;
            game.GetInstance<HandleDragInputSignal>().Dispatch(new PairData(best.origin, best.target));
            return true;
        }

        // The swap a player would pick: one that is always swappable (a special), else the one that matches the most
        // items, from the game's own possible-moves helper; null when there is none.
        public static Move BestMove(ICrossContextInjectionBinder game)
        {
            var moves = new List<PossibleMove>();
            game.GetInstance<IFindPossibleMovesHelper>().Execute(moves, game.GetInstance<IBoard>().allIndices, false, true);
            Move best = null;
            var bestCount = -1;
            foreach (var move in moves)
            {
                var count = 0;
                foreach (var combo in move.resultingCombos)
                {
                    count += combo.items.Count;
                }
                if (move.isAlwaysSwappable)
                {
                    count = int.MaxValue;
                }
                if (count > bestCount)
                {
                    best = move.move;
                    bestCount = count;
                }
            }
            return best;
        }

        // Items get a view that draws nothing, as the board view's mediator would give them one.
        private static void GiveView(ViewComponent component, string id)
        {
            component.view = new NoView();
        }

        // The `--headless` run: start, play the given level indices and print what happened. By default it plays
        // the first level (index 0, won) and normal_5 (index 4: 80 gems of one colour in 3 moves, lost).
        public static int Run(string[] args)
        {
            var headless = Start();
            var indices = new List<int>();
            foreach (var arg in args)
            {
                int index;
                if (int.TryParse(arg, out index))
                {
                    indices.Add(index);
                }
            }
            if (indices.Count == 0)
            {
                indices.Add(0);
                indices.Add(4);
            }
            var ended = true;
            foreach (var index in indices)
            {
                var result = headless.PlayLevel(index, 20000);
                ended &= result.won || result.lost;
            }
            return ended ? 0 : 1;
        }

        private class NoView : IComponentView
        {
            public float HandleItemEvents(List<ItemEvents.Event> listOfEvents)
            {
                return 0f;
            }

            public void UpdatePosition(float x, float y)
            {
            }

            public void UpdateLayer(int index, string spriteName, string layerName, int cullingLayer, Vector4<float> color = null)
            {
            }

            public void Remove(float delay = 0f)
            {
            }
        }
    }
}
