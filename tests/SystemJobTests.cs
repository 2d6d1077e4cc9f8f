/*
 * Runs the app's system flows end to end. Each test starts the app from a save with AppStart,
 * advances frames with Boot.Run, and acts by calling a view's handler directly, toggling a key
 * through Input, sending pause events through Engine, or setting an environment variable before
 * the action. Results are read from the injected IUIFlow screen stack and IUser fields, and from
 * the in-process backend through AppStart.Call or LocalPitayaServer. Many tests start the app a
 * second time from the same save, so a change passes only if it was written and read back, not
 * just held in memory. Every environment variable a test sets is cleared in a finally block, so a
 * link, player id or friend list cannot carry into the next test.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using PitayaServer;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using TorreDor.Host;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // The system jobs from an app started as Unity starts it (on the home screen): title start, save and cloud sync,
    // resume from background, life and energy refill, quit, an invite link, Google Play sign-in, Facebook, GM commands.
    public class SystemJobTests
    {
        [Fact]
        public void TapStartOnTheTitleOpensTheStoryAndSavesTheVisit()
        {
            // The save is kept so that the last assert can start the app from it again and see
            // what the start tap wrote.
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            // A new save opens on the home screen, so the start tap below is the first step from
            // the title.
            Assert.Equal("Home", app.GetInstance<IUIFlow>().screenStack);

            // The handler is called directly instead of simulating a click, and the frames run
            // after it let the screen change complete.
            UnityEngine.Object.FindObjectOfType<IntroView>().OnStart();
            Boot.Run(30);

            Assert.Equal("StoryManager", app.GetInstance<IUIFlow>().screenStack);
            Assert.False(app.GetInstance<IUser>().isFirstVisit);
            // Checking a fresh start from the same save proves the first-visit flag was persisted,
            // not only cleared in memory.
            Assert.False(AppStart.StartApp(save).GetInstance<IUser>().isFirstVisit);
        }

        [Fact]
        public void TheOpeningStoryWatchedToItsEndGoesOnToTheMap()
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            UnityEngine.Object.FindObjectOfType<IntroView>().OnStart();
            Boot.Run(30);
            Assert.Equal("StoryManager", app.GetInstance<IUIFlow>().screenStack);

            // The player only watches.
            Boot.Run(150);

            // StartsWith is used because the map can stack further screens after WorldMap.
            Assert.StartsWith("WorldMap", app.GetInstance<IUIFlow>().screenStack);
            // The opening story is recorded as entry "1" of the played-story list.
            Assert.Contains("1", app.GetInstance<IUser>().storyPlayedData);
        }

        [Fact]
        public void TheOpeningStorysSkipButtonShowsWhileItPlaysAndSkipsToTheMap()
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            var skipped = "";
            // The listener adds only the skip description, so the equality at the end also fails
            // if the skip is reported twice.
            app.GetInstance<TrackFunnelSignal>().AddListener((step, description) => skipped += description == "skip_opening_movie" ? description : "");
            UnityEngine.Object.FindObjectOfType<IntroView>().OnStart();
            Boot.Run(30);
            var story = UnityEngine.Object.FindObjectOfType<StoryManagerView>();
            // Frames are advanced one at a time, for at most 150, until the skip button shows; if
            // it never does, the assert below fails instead of the loop hanging.
            for (var i = 0; i < 150 && !story.storyPlayer.skipBt.activeInHierarchy; i++)
            {
                Boot.Run(1);
            }
            Assert.True(story.storyPlayer.skipBt.activeInHierarchy);

            // OnEsc is the skip path; the funnel event and the move to the map both follow from
            // it.
            story.OnEsc();
            Boot.Run(30);

            Assert.Equal("skip_opening_movie", skipped);
            Assert.StartsWith("WorldMap", app.GetInstance<IUIFlow>().screenStack);
            Assert.Contains("1", app.GetInstance<IUser>().storyPlayedData);
        }

        [Fact]
        public void SaveUserWritesTheDiskSaveAndTheServerBucket()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            app.GetInstance<IUser>().userName = "saved-name";

            // False sends the save to the server bucket as well as to disk; the later call with
            // true writes disk alone.
            app.GetInstance<SaveUserSignal>().Dispatch(false);
            Boot.Run(1);

            // The app stores its backend user id under this PlayerPrefs key, and the bucket read
            // needs it.
            var uid = PlayerPrefs.GetString("pitaya_user_id", "");
            // The request goes straight to the in-process server as raw JSON, and the reply is
            // checked as text for the saved name.
            var bucket = LocalPitayaServer.Shared.Handle("{\"api\":\"bucket/read\",\"uid\":\"" + uid + "\",\"args\":{\"bucket\":\"userData\"}}");
            Assert.Contains("\"userName\":\"saved-name\"", bucket);

            // A later save to disk alone is newer than the server's copy: the next start keeps it.
            app.GetInstance<IUser>().HandleCoin(0, 0, 55);
            app.GetInstance<SaveUserSignal>().Dispatch(true);
            Boot.Run(1);
            // Restarting from the same save lets the disk copy and the server copy compete, and
            // the test expects the disk copy with coin 55 to win.
            var again = AppStart.StartApp(save).GetInstance<IUser>();
            Assert.Equal("saved-name", again.userName);
            Assert.Equal(55, again.coin);
        }

        [Fact]
        public void ResumeFromBackgroundHoldsTheFlowUntilTheSyncsEnd()
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            var flow = app.GetInstance<IUIFlow>();
            var resumed = 0;
            app.GetInstance<ResumeGameSignal>().AddListener(() => resumed++);

            // Pausing and then unpausing stands in for leaving the app and coming back; right
            // after that, automatic screen transitions are held.
            Engine.SendPause(true);
            Engine.SendPause(false);
            Assert.False(flow.autoTransitionsEnabled);

            // The user and config syncs wait for the backend sign-in (never reached here) and end at their 2 s timeout.
            Boot.Run(90);
            Assert.True(flow.autoTransitionsEnabled);
            // Exactly one resume signal is expected once both syncs have ended.
            Assert.Equal(1, resumed);
        }

        [Fact]
        public void LostLivesAndSpentEnergyRefillOverTime()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            var user = app.GetInstance<IUser>();
            // Epoch seconds from the same clock the refill uses, so the times passed and checked
            // line up.
            var now = Alsanor.ThreadSafe.Time.EpochTime();
            // Three lives lost 2000 s ago (interval 900 s): two have come back by now.
            for (var i = 0; i < 3; i++)
            {
                // Each dispatch is one lost life stamped with the time of its loss; three losses
                // take the count to 2 before any frame runs.
                app.GetInstance<SubtractLifeSignal>().Dispatch(now - 2000);
            }
            Assert.Equal(2, user.lives);
            // Energy 5 with its next point due a second ago makes the first frame add exactly one
            // point.
            user.energy = 5;
            user.nextEnergyAt = now - 1;

            Boot.Run(1);

            // 2000 s covers two whole 900 s intervals, so one frame brings lives from 2 to 4.
            Assert.Equal(4, user.lives);
            Assert.True(user.nextLiveAt > now);
            Assert.Equal(6, user.energy);
            Assert.True(user.nextEnergyAt > now);
            // The refilled count is persisted, not only held in memory.
            Assert.Equal(4, AppStart.StartApp(save).GetInstance<IUser>().lives);
        }

        // Lives lost 2000 s ago (interval 900 s) came back at 900 s and 1800 s: the next is due 700 s from now, not 900.
        [Fact]
        public void ALifeRefillKeepsThePartOfTheNextIntervalAlreadyRun()
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            var now = Alsanor.ThreadSafe.Time.EpochTime();
            for (var i = 0; i < 3; i++)
            {
                app.GetInstance<SubtractLifeSignal>().Dispatch(now - 2000);
            }

            Boot.Run(1);

            Assert.Equal(4, user.lives);
            // 2000 − 2 × 900 = 200 s of the third interval have already run, and 900 − 200 = 700.
            Assert.Equal(now + 700, user.nextLiveAt);
        }

        [Fact]
        public void BackOnTheTitleAsksAndConfirmingQuits()
        {
            var app = AppStart.StartApp(AppStart.NewSave());

            // The key is held for one frame and then released, so the title sees a single back
            // press; the five frames after it let the confirm open.
            Input.SetKey(KeyCode.Escape, true);
            Boot.Run(1);
            Input.SetKey(KeyCode.Escape, false);
            Boot.Run(5);
            // The stack string joins open screens with "|": the Common confirm sits over Home.
            Assert.Equal("Home|Common", app.GetInstance<IUIFlow>().screenStack);

            // Tap runs the confirm's OnConfirmClick; the quit is then read from
            // Engine.quitRequested.
            AppStart.Tap<CommonView>(view => view.OnConfirmClick());
            Assert.True(Engine.quitRequested);
        }

        [Fact]
        public void BackOnTheTitleAsksAgainAfterTheConfirmWasAnsweredNo()
        {
            var flow = AppStart.StartApp(AppStart.NewSave()).GetInstance<IUIFlow>();

            // The hidden confirm's mediator no longer takes the back key that opens it again.
            for (var i = 0; i < 2; i++)
            {
                Input.SetKey(KeyCode.Escape, true);
                Boot.Run(1);
                Input.SetKey(KeyCode.Escape, false);
                Boot.Run(5);
                Assert.Equal("Home|Common", flow.screenStack);
                AppStart.Tap<CommonView>(view => view.OnCloseClick());
                Assert.Equal("Home", flow.screenStack);
            }
            // Closing the confirm both times must never request a quit.
            Assert.False(Engine.quitRequested);
        }

        [Fact]
        public void AnInviteLinkMakesTheInviterAFriendAndGivesTheInviteMails()
        {
            var inviter = AppStart.NewPlayer();
            // The inviter's code is read from the JSON reply of the invite/code call.
            var code = (string)JsonNode.Parse(AppStart.Call("invite/code", inviter))["code"];
            var save = AppStart.NewSave();

            // The extra x=1 parameter means the code has to be picked out of the query among other
            // parameters.
            var user = StartFromLink(save, "https://link.example/torredor?icode=" + code + "&x=1");

            Assert.True(user.IsSetFlag(UserFlag.Invited));
            // Mails are matched by their name prefix only, since the text after "&" varies.
            Assert.Contains(user.localMail, m => m.StartsWith("be_invite_success&", StringComparison.Ordinal));
            Assert.Contains(user.localMail, m => m.StartsWith("fb_friend_point&", StringComparison.Ordinal));
            // The new player's uid, in quotes, must appear in the inviter's friend list on the
            // backend.
            Assert.Contains("\"" + PlayerPrefs.GetString("pitaya_user_id", "") + "\"", AppStart.Call("friend/list", inviter));
            Assert.True(AppStart.StartApp(save).GetInstance<IUser>().IsSetFlag(UserFlag.Invited));
        }

        [Fact]
        public void AnInviteLinkOfAnUnknownCodeGivesNothingAndOneAfterAnAcceptedInviteGivesNoMails()
        {
            var save = AppStart.NewSave();
            // This code belongs to no player, so the link must leave the Invited flag unset.
            var user = StartFromLink(save, "https://link.example/torredor?icode=000000");
            Assert.False(user.IsSetFlag(UserFlag.Invited));
            // An invite this player accepted before (on an earlier install) is known to the backend only.
            var first = AppStart.NewPlayer();
            // The new player accepts the first inviter's code on the backend directly, so the app
            // itself never sees that invite.
            AppStart.Call("friend/addByCode", PlayerPrefs.GetString("pitaya_user_id", ""), "{\"code\":\"" + (string)JsonNode.Parse(AppStart.Call("invite/code", first))["code"] + "\"}");
            // A second, different inviter supplies the code that the link then carries.
            var code = (string)JsonNode.Parse(AppStart.Call("invite/code", AppStart.NewPlayer()))["code"];

            user = StartFromLink(save, "https://link.example/torredor?icode=" + code);

            Assert.True(user.IsSetFlag(UserFlag.Invited));
            // The flag is set, but the success mail is withheld because the backend already knows
            // an accepted invite.
            Assert.DoesNotContain(user.localMail, m => m.StartsWith("be_invite_success&", StringComparison.Ordinal));
        }

        // Starts the app as when it is opened through a link; the title screen asks for the link a second after it shows.
        private static IUser StartFromLink(string save, string url)
        {
            // The variable is set only while the app starts, and the finally block clears it even
            // if the start throws.
            Environment.SetEnvironmentVariable("TORREDOR_APP_LINK", url);
            try
            {
                return AppStart.StartApp(save).GetInstance<IUser>();
            }
            finally
            {
                Environment.SetEnvironmentVariable("TORREDOR_APP_LINK", null);
            }
        }

        [Fact]
        public void SigningInWithAnIdOfAnotherAccountAndChoosingItSwitchesToThatAccount()
        {
            var other = AppStart.NewPlayer();
            var socialId = "gp-" + Guid.NewGuid().ToString("N");
            // The other account gets a save with a distinct name and saveVer 1000, so the switch
            // can be seen in the user's name.
            AppStart.Call("bucket/write", other, "{\"bucket\":\"userData\",\"data\":{\"userName\":\"the-other-account\",\"saveVer\":1000}}");
            // This binds the social id to the other account, which makes the sign-in below meet a
            // conflict.
            AppStart.Call("social/put", other, "{\"social_id\":\"" + socialId + "\"}");
            var save = AppStart.NewSave();
            var user = AppStart.StartApp(save).GetInstance<IUser>();

            SignInOnTheTitle(socialId);

            var conflict = UnityEngine.Object.FindObjectOfType<IdentityConflictView>();
            Assert.True(conflict.conflictNode.activeSelf);
            // Choosing the new id asks for confirmation first, which the CommonView tap answers.
            conflict.OnChooseNewId();
            Boot.Run(5);
            UnityEngine.Object.FindObjectOfType<CommonView>().OnConfirmClick();
            Boot.Run(30);

            Assert.Equal(other, PlayerPrefs.GetString("pitaya_user_id", ""));
            // The IUser instance taken before the switch now holds the other account's data, so
            // the switch loads into the same instance.
            Assert.Equal("the-other-account", user.userName);
            Assert.False(conflict.conflictNode.activeSelf);
            // A fresh start keeps the switched account, so the new uid and its data were saved.
            Assert.Equal("the-other-account", AppStart.StartApp(save).GetInstance<IUser>().userName);
        }

        [Fact]
        public void SigningInWithANewIdBindsItToThisAccount()
        {
            var socialId = "gp-" + Guid.NewGuid().ToString("N");
            var save = AppStart.NewSave();
            AppStart.StartApp(save);
            var intro = UnityEngine.Object.FindObjectOfType<IntroView>();

            SignInOnTheTitle(socialId);

            var uid = PlayerPrefs.GetString("pitaya_user_id", "");
            // After binding, the backend maps the social id to this player's uid.
            Assert.Contains("\"" + uid + "\"", AppStart.Call("social/get", uid, "{\"social_id\":\"" + socialId + "\"}"));
            Assert.False(intro.GPLoginBtn.gameObject.activeSelf);
            // A fresh start from the same save comes up logged in, so the binding was persisted.
            Assert.True(AppStart.StartApp(save).GetInstance<Pitaya.Services.IPitayaService>().IsLoggedIn());
        }

        // The title's Google Play button asks first; confirming signs in the player whose id is socialId.
        private static void SignInOnTheTitle(string socialId)
        {
            // The sign-in reads this variable as the id of the player who signs in; it is cleared
            // even if a step throws.
            Environment.SetEnvironmentVariable("TORREDOR_PLAYER_ID", socialId);
            try
            {
                UnityEngine.Object.FindObjectOfType<IntroView>().OnGPGCLogin();
                Boot.Run(5);
                UnityEngine.Object.FindObjectOfType<CommonView>().OnConfirmClick();
                Boot.Run(30);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TORREDOR_PLAYER_ID", null);
            }
        }

        [Fact]
        public void ConnectingFacebookGivesItsMailAndShowsFacebookFriendsOnTheMap()
        {
            var friend = AppStart.NewPlayer();
            var friendFb = "fb-" + Guid.NewGuid().ToString("N");
            // Binds the friend's backend account to a Facebook id, which the friends list below
            // then names.
            AppStart.Call("fb/bind", friend, "{\"fb_id\":\"" + friendFb + "\"}");
            var app = AppStart.StartApp(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            // The opening story is marked watched and level 1 is given a score and a star, so the
            // start tap does not stop on the opening story.
            user.storyPlayedData.Add("1");
            user.levelScores.Add(1000);
            user.levelStars.Add(1);
            UnityEngine.Object.FindObjectOfType<IntroView>().OnStart();
            Boot.Run(60);
            // This variable lists the Facebook ids returned as the player's friends during the
            // login below.
            Environment.SetEnvironmentVariable("TORREDOR_FACEBOOK_FRIENDS", friendFb);
            try
            {
                // The map's friends button opens the ranking, whose Facebook button asks first; confirming logs in.
                UnityEngine.Object.FindObjectOfType<BottomAppHUDView>().OnFriend();
                Boot.Run(30);
                UnityEngine.Object.FindObjectOfType<RankView>().OnFacebook();
                Boot.Run(30);
                UnityEngine.Object.FindObjectOfType<CommonView>().OnConfirmClick();
                Boot.Run(30);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TORREDOR_FACEBOOK_FRIENDS", null);
                // The SDK's session outlives an app start; the next test's app starts logged out.
                Facebook.Unity.FB.LogOut();
            }

            Assert.True(user.hasLoginFacebook);
            Assert.Contains(user.localMail, m => m.StartsWith("facebook_login&", StringComparison.Ordinal));
            // The friend is matched on both uid and Facebook id, so the backend binding and the
            // friends list must agree.
            Assert.Contains(user.allFriends, f => f.uid == friend && f.fb_id == friendFb);
            // At least one friend head must sit under the map path, not only in the ranking.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<ScoreRankPlayer>(), head => head.GetComponentInParent<WorldMapPath_New>() != null);
        }

        [Fact]
        public void GmCommandsTheOperatorWritesAreRunOnTheMap()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            var user = app.GetInstance<IUser>();
            var uid = PlayerPrefs.GetString("pitaya_user_id", "");
            // The operator puts two commands into the player's Command bucket on the backend.
            var commands = "{\"data\":[{\"id\":\"c1\",\"name\":\"SetCoin\",\"args\":[\"777\"],\"success\":false},"
                + "{\"id\":\"c2\",\"name\":\"AddCurrency\",\"args\":[\"5\"],\"success\":false},"
                + "{\"id\":\"c3\",\"name\":\"SetMaxLevel\",\"args\":[\"5\"],\"success\":false}]}";
            AppStart.Call("bucket/write", uid, "{\"bucket\":\"Command\",\"data\":" + commands + "}");
            // As in the Facebook test, the opening story is marked watched before the start tap.
            user.storyPlayedData.Add("1");

            UnityEngine.Object.FindObjectOfType<IntroView>().OnStart();
            Boot.Run(60);

            // SetCoin sets the coin count to its argument.
            Assert.Equal(777, user.coin);
            // AddCurrency arrives as a local mail whose text starts with the command name and ends
            // with its argument.
            Assert.Contains(user.localMail, m => m.StartsWith("AddCurrency&", StringComparison.Ordinal) && m.EndsWith("&5", StringComparison.Ordinal));
            // Each command that has run is written back to the bucket, so no entry is still marked
            // unsuccessful.
            Assert.DoesNotContain("\"success\":false", AppStart.Call("bucket/read", uid, "{\"bucket\":\"Command\"}"));
            // The level command restarts the app, which comes back at that level.
            Boot.Run(600);
            // After the restart, the old app reference points to the old context, so the new user
            // is looked up through the AppView's injection binder.
            var restarted = UnityEngine.Object.FindObjectOfType<AppView>().context.injectionBinder.GetInstance<IUser>();
            Assert.NotSame(user, restarted);
            Assert.Equal(5, restarted.maxLevelIndex);
            // The coin set before the restart is still there after it.
            Assert.Equal(777, restarted.coin);
        }
    }
}
