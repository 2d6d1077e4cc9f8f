using System;
using System.IO;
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
        // Waits (up to 10 s) for the screen's view to be up, then, after its second of showing, taps it as the player does.
        private static void Tap<T>(Action<T> tap) where T : Component
        {
            for (var i = 0; i < 300; i++)
            {
                var view = UnityEngine.Object.FindObjectOfType<T>();
                if (view != null && view.gameObject.activeInHierarchy)
                {
                    Boot.Run(30);
                    tap(view);
                    Boot.Run(30);
                    return;
                }
                Boot.Run(1);
            }
            throw new Exception(typeof(T).Name + " never showed");
        }

        // From the title to the map, as a first start goes.
        private static IInjectionBinder StartOnTheMap()
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            Tap<IntroView>(view => view.StartGame());
            Tap<StoryManagerView>(view => view.OnEsc());
            return app;
        }

        // Level 1 picked on the map and started: up to the board taking input.
        private static IInjectionBinder StartLevelOne(IInjectionBinder app)
        {
            Tap<WorldMapView_New>(view => view.OnLevelClicked(0));
            Tap<PreStartView>(view => view.OnStart());
            for (var i = 0; i < 600 && (UnityEngine.Object.FindObjectOfType<BoardView>() == null || !UnityEngine.Object.FindObjectOfType<BoardView>().acceptingInput); i++)
            {
                Boot.Run(1);
            }
            return UnityEngine.Object.FindObjectOfType<GameContextView>().context.injectionBinder;
        }

        [Fact]
        public void PickingALevelOnTheMapOpensItsStartScreen()
        {
            var app = StartOnTheMap();

            Tap<WorldMapView_New>(view => view.OnLevelClicked(0));

            Assert.Equal(0, app.GetInstance<ILevelList>().currentLevelIndex);
            Assert.Contains("PreStart", app.GetInstance<IUIFlow>().screenStack);
        }

        [Fact]
        public void StartingALevelSpendsEnergyAndBuildsTheBoard()
        {
            var app = StartOnTheMap();
            var energy = app.GetInstance<IUser>().energy;

            var game = StartLevelOne(app);

            Assert.True(app.GetInstance<IUser>().energy < energy);
            Assert.Equal(PhaseType.ReceivingInput, game.GetInstance<IGamePhases>().currentType);
        }

        [Fact]
        public void PauseHoldsTheRoundAndQuitGoesBackToTheMap()
        {
            var app = StartOnTheMap();
            var game = StartLevelOne(app);

            Tap<GameHUDView>(view => view.OnPause());
            Assert.Equal(PhaseType.Pausing, game.GetInstance<IGamePhases>().currentType);
            Assert.Contains("Pause", app.GetInstance<IUIFlow>().screenStack);

            Tap<PauseView>(view => view.OnQuit());
            Tap<SurrenderView>(view => view.OnClose());
            Tap<DefeatView>(view => view.OnClose());
            Assert.Contains("WorldMap", app.GetInstance<IUIFlow>().screenStack);
        }

        [Fact]
        public void WinningLevelOneSavesStarsAndScoreAndReturnsToTheMap()
        {
            var app = AppStart.StartApp(AppStart.NewSave(), 9000, true);

            Assert.True(Engine.quitRequested);
            var user = app.GetInstance<IUser>();
            Assert.InRange(user.GetStars(0), 1, 3);
            Assert.True(user.GetScore(0) > 0);
            Assert.Equal(1, user.maxLevelIndex);
            Assert.Contains("WorldMap", app.GetInstance<IUIFlow>().screenStack);
        }
    }
}
