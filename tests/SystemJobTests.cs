using System;
using System.IO;
using PitayaServer;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using TorreDor.Host;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // The system jobs from an app started as Unity starts it (on the home screen): title start, save and cloud sync,
    // resume from background, life and energy refill, quit.
    public class SystemJobTests
    {
        [Fact]
        public void TapStartOnTheTitleOpensTheStoryAndSavesTheVisit()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            Assert.Equal("Home", app.GetInstance<IUIFlow>().screenStack);

            UnityEngine.Object.FindObjectOfType<IntroView>().OnStart();
            Boot.Run(30);

            Assert.Equal("StoryManager", app.GetInstance<IUIFlow>().screenStack);
            Assert.False(app.GetInstance<IUser>().isFirstVisit);
            Assert.False(AppStart.StartApp(save).GetInstance<IUser>().isFirstVisit);
        }

        [Fact]
        public void SaveUserWritesTheDiskSaveAndTheServerBucket()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            app.GetInstance<IUser>().userName = "saved-name";

            app.GetInstance<SaveUserSignal>().Dispatch(false);
            Boot.Run(1);

            var uid = PlayerPrefs.GetString("pitaya_user_id", "");
            var bucket = LocalPitayaServer.Shared.Handle("{\"api\":\"bucket/read\",\"uid\":\"" + uid + "\",\"args\":{\"bucket\":\"userData\"}}");
            Assert.Contains("\"userName\":\"saved-name\"", bucket);
            Assert.Equal("saved-name", AppStart.StartApp(save).GetInstance<IUser>().userName);
        }

        [Fact]
        public void ResumeFromBackgroundHoldsTheFlowUntilTheSyncsEnd()
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            var flow = app.GetInstance<IUIFlow>();
            var resumed = 0;
            app.GetInstance<ResumeGameSignal>().AddListener(() => resumed++);

            Engine.SendPause(true);
            Engine.SendPause(false);
            Assert.False(flow.autoTransitionsEnabled);

            // The user and config syncs wait for the backend sign-in (never reached here) and end at their 2 s timeout.
            Boot.Run(90);
            Assert.True(flow.autoTransitionsEnabled);
            Assert.Equal(1, resumed);
        }

        [Fact]
        public void LostLivesAndSpentEnergyRefillOverTime()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            var user = app.GetInstance<IUser>();
            var now = Alsanor.ThreadSafe.Time.EpochTime();
            // Three lives lost 2000 s ago (interval 900 s): two have come back by now.
            for (var i = 0; i < 3; i++)
            {
                app.GetInstance<SubtractLifeSignal>().Dispatch(now - 2000);
            }
            Assert.Equal(2, user.lives);
            user.energy = 5;
            user.nextEnergyAt = now - 1;

            Boot.Run(1);

            Assert.Equal(4, user.lives);
            Assert.True(user.nextLiveAt > now);
            Assert.Equal(6, user.energy);
            Assert.True(user.nextEnergyAt > now);
            Assert.Equal(4, AppStart.StartApp(save).GetInstance<IUser>().lives);
        }

        [Fact]
        public void BackOnTheTitleAsksAndConfirmingQuits()
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            var confirm = app.GetInstance<ICommonConfirm>();

            Input.SetKey(KeyCode.Escape, true);
            Boot.Run(1);
            Input.SetKey(KeyCode.Escape, false);
            Boot.Run(5);
            Assert.Equal("Home|Common", app.GetInstance<IUIFlow>().screenStack);

            // No class implements ICommonView (the "Common" screen's view), so the test does what its confirm button does.
            confirm.callback();
            Assert.True(Engine.quitRequested);
        }
    }
}
