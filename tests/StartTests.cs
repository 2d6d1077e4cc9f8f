using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PitayaServer;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using TorreDor.Host;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // The app as Unity starts it (Splash, Loading, Main, the AppContext chains) up to the map, then a second start from
    // the save the first one wrote; the start's checks (broken save, minimum version); the network overlay, tutorials and
    // analytics.
    public class StartTests
    {
        [Fact]
        public void AppStartsToTheMapAndTheNextStartLoadsItsSave()
        {
            var save = AppStart.NewSave();

            var first = AppStart.StartApp(save);
            Assert.Contains(first.GetInstance<IUIFlow>().screenStackHistory, stack => stack.Contains("WorldMap"));
            var user = first.GetInstance<IUser>();
            Assert.True(user.isFirstVisit);
            Assert.Single(user.localMail, mail => mail.StartsWith("welcome&", StringComparison.Ordinal));
            user.isFirstVisit = false;
            // From the fifth level played on, each start asks the content server for a hot update.
            user.levelScores.AddRange(new[] { 100, 100, 100, 100, 100 });
            user.levelStars.AddRange(new[] { 1, 1, 1, 1, 1 });
            first.GetInstance<SaveUserSignal>().Dispatch(false);
            var fileList = Path.Combine(calmefen.HotUpdateDataCache.root, calmefen.FileDefine.HOT_UPDATE_FILE_LIST);
            Assert.False(File.Exists(fileList));

            // The check's answers come on a worker thread.
            var second = AppStart.StartApp(save);
            RunUntil(() => second.GetInstance<IUIFlow>().screenStackHistory.Any(stack => stack.Contains("WorldMap")));
            Assert.False(second.GetInstance<IUser>().isFirstVisit);
            Assert.True(File.Exists(fileList));
        }

        // A new player's profile is joined to the (absent) server copy without the merge's error line, and stands merged.
        [Fact]
        public void ANewPlayersFirstStartJoinsTheSaveMergeWithoutAnError()
        {
            IInjectionBinder app = null;
            var errors = AppStart.ErrorsWhile(() => app = AppStart.StartApp(AppStart.NewSave()));

            Assert.DoesNotContain("isMerged", errors);
            Assert.True(app.GetInstance<IUser>().isMergered);
        }

        // A save edited outside the game fails its signature check: the next start shows the broken-save popup on the
        // title, and its only button quits.
        [Fact]
        public void AnEditedSaveShowsTheBrokenSavePopupWhichQuits()
        {
            var save = AppStart.NewSave();
            AppStart.StartApp(save).GetInstance<SaveUserSignal>().Dispatch(true);
            Boot.Run(10);
            var file = Directory.GetFiles(save, "userData*", SearchOption.AllDirectories)[0];
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"coinFree\":0", "\"coinFree\":99999"));

            var app = AppStart.StartApp(save);

            Assert.Equal("Home|Common", app.GetInstance<IUIFlow>().screenStack);
            Assert.Equal(0, app.GetInstance<IUser>().coin);
            UnityEngine.Object.FindObjectOfType<CommonView>().OnConfirmClick();
            Boot.Run(10);
            Assert.True(Engine.quitRequested);
        }

        // A build older than the settings' minimum version (here from settings content the server shipped earlier, kept
        // in the hot-update cache) shows the out-of-date popup on the title, and its button quits.
        [Fact]
        public void AnOutdatedBuildShowsTheUpdatePopupWhichQuits()
        {
            var save = AppStart.NewSave();
            var cached = Path.Combine(save, calmefen.FileDefine.HOT_UPDATE_FOLDER, "Configuration", "settings.json");
            Directory.CreateDirectory(Path.GetDirectoryName(cached));
            var shipped = File.ReadAllText(Path.Combine(Boot.RepoRoot(), "configs", "settings.json"));
            File.WriteAllText(cached, shipped.Replace("\"minVersion\": \"\"", "\"minVersion\": \"9.0.0\""));

            var app = AppStart.StartApp(save);

            Assert.Equal("9.0.0", app.GetInstance<ISettings>().minVersion);
            Assert.Equal("Home|Common", app.GetInstance<IUIFlow>().screenStack);
            UnityEngine.Object.FindObjectOfType<CommonView>().OnConfirmClick();
            Boot.Run(10);
            Assert.True(Engine.quitRequested);
        }

        // The network overlay, on the check-in popup's backend call (the popup asks the server as it opens): the wait
        // panel while the request is out, gone once it is answered; with the server down for maintenance, the
        // maintenance panel, whose button quits.
        [Fact]
        public void TheNetworkOverlayWaitsOnARequestAndShowsMaintenance()
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            var overlay = UnityEngine.Object.FindObjectOfType<NetScoutView>();
            app.GetInstance<IUser>().hasCheckInDay = true;

            app.GetInstance<ManagedViewEventSignal>().Dispatch("!ShowPopupCheckIn");
            Assert.True(overlay.waitNode.activeSelf);
            Boot.Run(60);
            Assert.False(overlay.waitNode.activeSelf);

            LocalPitayaServer.Shared.maintenance = true;
            try
            {
                app.GetInstance<ManagedViewEventSignal>().Dispatch("!Back");
                Boot.Run(30);
                app.GetInstance<IUser>().hasCheckInDay = true;
                app.GetInstance<ManagedViewEventSignal>().Dispatch("!ShowPopupCheckIn");
                Boot.Run(60);
            }
            finally
            {
                LocalPitayaServer.Shared.maintenance = false;
            }
            Assert.True(overlay.maintainNode.activeSelf);
            Assert.False(overlay.waitNode.activeSelf);
            overlay.OnQuitClick();
            Assert.True(Engine.quitRequested);
        }

        // The network overlay with the server out of reach: the check-in call shows the error panel; once the server
        // is back, its retry sends the call again and the overlay goes when it is answered.
        [Fact]
        public void ALostRequestShowsTheErrorAndItsRetrySendsItAgain()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            var server = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            System.Net.HttpListener listener = null;
            Environment.SetEnvironmentVariable("TORREDOR_BACKEND", server);
            try
            {
                var app = AppStart.StartApp(AppStart.NewSave());
                var overlay = UnityEngine.Object.FindObjectOfType<NetScoutView>();
                app.GetInstance<IUser>().hasCheckInDay = true;
                app.GetInstance<ManagedViewEventSignal>().Dispatch("!ShowPopupCheckIn");
                RunUntil(() => overlay.errorNode.activeSelf);

                listener = LocalPitayaServer.Shared.Listen(server);
                overlay.OnRetry();
                Assert.True(overlay.waitNode.activeSelf);
                RunUntil(() => !overlay.waitNode.activeSelf && !overlay.errorNode.activeSelf);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TORREDOR_BACKEND", null);
                if (listener != null)
                {
                    listener.Stop();
                }
            }
        }

        // The shipped tutorial of the level start screen: the start screen shows its first step, a tap on it the second,
        // the next tap ends it; it is marked seen and, from the save, not shown again.
        [Fact]
        public void TheStartScreenTutorialStepsThroughAndIsKeptAsSeen()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            app.GetInstance<IUser>().storyPlayedData.Add("1");

            // The map opens the current level's start screen by itself.
            UnityEngine.Object.FindObjectOfType<IntroView>().OnStart();
            Boot.Run(90);
            var tutorial = UnityEngine.Object.FindObjectOfType<CommonTutorialUIView>();
            Assert.Equal("tutorial_luckybonus_1", tutorial.currentViewData.text);
            Assert.True(tutorial.teacher.activeSelf);
            tutorial.ToNextStep();
            Boot.Run(30);
            Assert.Equal("tutorial_luckybonus_2", tutorial.currentViewData.text);
            tutorial.ToNextStep();
            Boot.Run(90);

            Assert.Null(tutorial.currentViewData);
            Assert.False(tutorial.teacher.activeSelf);
            Assert.Contains("luckybonus_tutorial", app.GetInstance<IUser>().tutorials);
            Assert.Contains("luckybonus_tutorial", AppStart.StartApp(save).GetInstance<IUser>().tutorials);
        }

        // The shipped level tutorial of level 1: once the round has begun its step shows; the player's tap on the board
        // goes on, and past its last step the tutorial is over.
        [Fact]
        public void ALevelTutorialShowsItsStepAndATapOnTheBoardEndsIt()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            app.GetInstance<IUser>().storyPlayedData.Add("1");
            UnityEngine.Object.FindObjectOfType<IntroView>().OnStart();
            Boot.Run(60);
            UnityEngine.Object.FindObjectOfType<PreStartView>().OnStart();
            Boot.Run(600);
            var tutorial = UnityEngine.Object.FindObjectOfType<GameContextView>().context.injectionBinder.GetInstance<ITutorial>();
            Assert.True(tutorial.hasSteps);
            Assert.Equal(0, tutorial.stepIndex);
            Assert.False(tutorial.IsTutorialEnd());

            var cell = UnityEngine.Object.FindObjectsOfType<TouchIndex>()[0];
            FingerGestures.FingerDown(0, Vector2.zero, cell.gameObject);
            FingerGestures.FingerUp(0, Vector2.zero, cell.gameObject);
            Boot.Run(30);

            Assert.True(tutorial.IsTutorialEnd());
        }

        // Analytics on the way into a level: the title tap reaches the tracking log as a funnel step, the round start
        // reaches the backend's log.
        [Fact]
        public void TheTitleTapAndTheRoundStartAreTracked()
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            var tracked = new List<string>();
            Application.LogCallback record = (text, trace, type) => tracked.Add(text);
            Application.logMessageReceived += record;
            var pushed = LocalPitayaServer.Shared.logs.Count;
            app.GetInstance<IUser>().storyPlayedData.Add("1");
            try
            {
                // The map opens the current level's start screen by itself.
                UnityEngine.Object.FindObjectOfType<IntroView>().OnStart();
                Boot.Run(60);
                UnityEngine.Object.FindObjectOfType<PreStartView>().OnStart();
                Boot.Run(900);
            }
            finally
            {
                Application.logMessageReceived -= record;
            }

            Assert.Contains(tracked, line => line.StartsWith("TRACKING : funnel", StringComparison.Ordinal) && line.Contains("step_description=tap_start_button"));
            Assert.Contains(LocalPitayaServer.Shared.logs.Skip(pushed), log => (string)log["type"] == "start_of_round" && (string)log["level"] == "1");
        }

        // Runs frames (in real time, for answers from other threads) until done holds, up to 10 s.
        private static void RunUntil(Func<bool> done)
        {
            for (var i = 0; i < 300 && !done(); i++)
            {
                Boot.Run(1);
                System.Threading.Thread.Sleep(30);
            }
            Assert.True(done());
        }
    }
}
