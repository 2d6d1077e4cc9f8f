/*
 * Runs the game through AppStart and advances it with Boot.Run frame counts to check the inbox,
 * daily check-in, event and returning-player popups, notices and the settings screen end to end.
 * Each test starts an app on a save folder, acts on views found in the scene, then checks the
 * IUIFlow screen stack string, whose screens are joined by '|', and the IUser state. Many tests
 * also start again on the same save to prove the change was written. Backend state lives on
 * LocalPitayaServer.Shared, which the tests share, so added notices are removed in a finally block
 * and activities are set only inside WhileTheBackendRuns. GoToTheMap and OpenSettings are the
 * shared routes onto the map and into settings.
 */
using System;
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
    // The retention and social jobs from an app started as Unity starts it: the inbox, the daily check-in, settings.
    public class SocialJobTests
    {
        [Fact]
        public void AHeartAFriendSentIsClaimedInTheInbox()
        {
            var app = AppStart.StartApp(AppStart.NewSave());
            var user = app.GetInstance<IUser>();
            // The first start has already logged in to the backend and stored the player's id in
            // PlayerPrefs; an empty value would mean the mail calls below target no user.
            var uid = PlayerPrefs.GetString("pitaya_user_id", "");
            Assert.NotEqual("", uid);
            var server = LocalPitayaServer.Shared;
            // Logging in with an empty uid gives a second backend user, whose id from
            // content.user_id becomes the sender of the heart.
            var login = System.Text.Json.Nodes.JsonNode.Parse(server.Handle("{\"api\":\"user/login\",\"uid\":\"\"}"));
            var friend = (string)login["content"]["user_id"];
            // The heart is sent straight to the backend before the inbox is opened, so it is
            // already in the box when the client lists the mail.
            Assert.Contains("\"status\":200", server.Handle("{\"api\":\"mail/send\",\"uid\":\"" + friend + "\",\"args\":{\"type\":\"heart\",\"fids\":\"" + uid + "\",\"num\":1}}"));
            // A player who has seen the opening story: Start on the title goes to the map and its HUD.
            user.storyPlayedData.Add("1");
            UnityEngine.Object.FindObjectOfType<IntroView>().OnStart();
            Boot.Run(60);
            // Energy is read only after the map has opened, so anything granted on arrival is not
            // counted as the heart's reward.
            var energy = user.energy;

            var view = UnityEngine.Object.FindObjectOfType<MailView>();
            Assert.NotNull(view);
            // The HUD's mail button opens the inbox, which lists the box on the backend.
            Boot.Run(120);
            view.OnMail();
            Boot.Run(120);
            // Items without mailData are skipped, and only the first heart item is claimed.
            var item = UnityEngine.Object.FindObjectsOfType<MailItem>().FirstOrDefault(i => i.mailData != null && i.mailData.type == "heart");
            Assert.NotNull(item);
            view.OnReceiveHeart(item);
            Boot.Run(30);

            // One heart adds exactly one energy; the backend's list no longer holding any heart
            // shows the claim also removed it there.
            Assert.Equal(energy + 1, user.energy);
            Assert.DoesNotContain("\"heart\"", server.Handle("{\"api\":\"mail/list\",\"uid\":\"" + uid + "\"}"));
        }

        [Fact]
        public void TheDailyCheckInOnOpeningTheMapGivesTheDaysRewardAndIsKeptOnTheBackend()
        {
            var server = LocalPitayaServer.Shared;
            // The activity is set only while this lambda runs, so other tests sharing the server
            // do not see it.
            AppStart.WhileTheBackendRuns(AppStart.Activity(9, ""), () =>
            {
                var save = AppStart.NewSave();
                var app = AppStart.StartApp(save);
                var user = app.GetInstance<IUser>();
                // Energy is read before the map opens, because the check-in reward is paid on the
                // way there.
                var energy = user.energy;
                GoToTheMap(app);

                // The map asks the backend for the days checked in; today is not among them, so the check-in popup
                // opens and checks in.
                Assert.EndsWith("|PopupCheckIn", app.GetInstance<IUIFlow>().screenStack);
                Assert.Equal(1, user.checkInCount);
                Assert.Equal(energy + 1, user.energy);
                // The backend's day key is the local date three hours earlier: at 02:00 the key is
                // the previous day's date, at 04:00 it is today's.
                Assert.Contains(DateTime.Now.AddHours(-3).ToString("yyyyMMdd"), server.Handle("{\"api\":\"checkin/get\",\"uid\":\"" + PlayerPrefs.GetString("pitaya_user_id", "") + "\"}"));
                // Closing it goes on to the first login of the day's bonus.
                UnityEngine.Object.FindObjectOfType<PopupCheckInView>().OnClose();
                Boot.Run(30);
                Assert.EndsWith("|ContinousLoginBonus", app.GetInstance<IUIFlow>().screenStack);

                // A new start on the same save must reload the count and energy as they were paid,
                // not check in a second time.
                var again = AppStart.StartApp(save).GetInstance<IUser>();
                Assert.Equal(1, again.checkInCount);
                Assert.Equal(energy + 1, again.energy);
            });
        }

        [Fact]
        public void TheEventLoginOnOpeningTheMapLeavesItsMailOncePerDay()
        {
            AppStart.WhileTheBackendRuns(AppStart.Activity(20, "20,welcome"), () =>
            {
                var save = AppStart.NewSave();
                var app = AppStart.StartApp(save);
                // The mail count is read before the map opens, because the new start may already
                // hold mails of its own.
                var mails = app.GetInstance<IUser>().localMail.Count;
                GoToTheMap(app);
                Assert.Equal(mails + 1, app.GetInstance<IUser>().localMail.Count);
                Assert.StartsWith("welcome&", app.GetInstance<IUser>().localMail.Last());

                // A second start on the same save, on the same day, must not leave a second mail;
                // the count stays at mails + 1.
                app = AppStart.StartApp(save);
                GoToTheMap(app);
                Assert.Equal(mails + 1, app.GetInstance<IUser>().localMail.Count);
            });
        }

        [Fact]
        public void AReturningPlayersPopupPaysItsRewardOnClosingAndGoes()
        {
            // A player who won level 1 and whose save tells of a last login 40 days ago (and kept an energy time) opens the
            // map while the backend runs the returning-player activity (33): its popup shows; closing it pays the shipped
            // reward (one coin). The backend has seen them today already, so no login bonus comes first.
            var save = AppStart.NewSave();
            var before = AppStart.StartApp(save);
            GoToTheMap(before);
            var player = before.GetInstance<IUser>();
            // The last login is moved 40 days back and the save is written with these values
            // before the activity is switched on.
            player.currentLoginInTime = DateTime.Now.AddDays(-40).ToString();
            player.nextEnergyAt = 1;
            before.GetInstance<SaveUserSignal>().Dispatch(true);
            // Frames are run so the save dispatched above completes before the app is started
            // again.
            Boot.Run(30);
            // The enum value is cast to the int the activity helper takes.
            AppStart.WhileTheBackendRuns(AppStart.Activity((int)ActivityType.CallBackOldPlayer, ""), () =>
            {
                var app = AppStart.StartOnMap(save);
                Boot.Run(60);
                var user = app.GetInstance<IUser>();
                Assert.EndsWith("|PopupCallBackOldPlayer", app.GetInstance<IUIFlow>().screenStack);
                var coins = user.coin;

                UnityEngine.Object.FindObjectOfType<PopupCallBackOldPlayerView>().OnClose();
                Boot.Run(30);

                Assert.DoesNotContain("PopupCallBackOldPlayer", app.GetInstance<IUIFlow>().screenStack);
                Assert.Equal(coins + 1, user.coin);
                // A fresh start reads the coin back from the save, so the reward was persisted and
                // not only held in memory.
                Assert.Equal(coins + 1, AppStart.StartApp(save).GetInstance<IUser>().coin);
            });
        }

        [Fact]
        public void ANoticeTheyChooseNotToSeeAgainDoesNotPopUpAtTheNextStart()
        {
            var server = LocalPitayaServer.Shared;
            // The notice window runs from two days ago to two days ahead, in the yyyy/MM/dd HH:mm
            // form the notice expects, so it is active whatever the current time is.
            var notice = System.Text.Json.Nodes.JsonNode.Parse("{\"id\":7,\"order\":1,\"platform\":1,\"title\":\"Maintenance\",\"content\":\"Tonight\",\"pop_up\":1,\"start_time\":\""
                + DateTime.Now.AddDays(-2).ToString("yyyy/MM/dd HH:mm") + "\",\"over_time\":\"" + DateTime.Now.AddDays(2).ToString("yyyy/MM/dd HH:mm") + "\"}");
            // The notice goes onto the shared server, so the finally block below must take it off
            // again.
            server.notices.Add(notice);
            try
            {
                var save = AppStart.NewSave();
                var app = AppStart.StartApp(save);
                GoToTheMap(app);
                Assert.EndsWith("|PopupNotice", app.GetInstance<IUIFlow>().screenStack);
                var view = UnityEngine.Object.FindObjectOfType<PopupNoticeView>();
                Assert.Equal("Maintenance", view.titleLabel.text);
                // The do-not-show toggle is set before closing, because the choice is read as the
                // popup closes.
                view.notShowToggle.value = true;
                view.OnClose();
                Boot.Run(30);
                // The login popups go on: the first login of the day's bonus.
                Assert.EndsWith("|ContinousLoginBonus", app.GetInstance<IUIFlow>().screenStack);

                app = AppStart.StartApp(save);
                GoToTheMap(app);
                // On the second start the stack ends at the HUD with no popup at all: neither the
                // notice nor the day's login bonus, which was already shown.
                Assert.Equal("WorldMap|BottomAppHUD|AppHUD", app.GetInstance<IUIFlow>().screenStack);
            }
            finally
            {
                server.notices.Remove(notice);
            }
        }

        [Fact]
        public void ClosingTheLoginBonusGoesOnToTheNewbiePopup()
        {
            // The backend runs the newcomers' activity (its reward: id 1); the player has just played up to the
            // hot-update level.
            AppStart.WhileTheBackendRuns(AppStart.Activity(121, "1"), () =>
            {
                var app = AppStart.StartApp(AppStart.NewSave());
                var user = app.GetInstance<IUser>();
                // hotUpdateLevel - 1 results are added here and GoToTheMap adds one more, so the
                // player ends with exactly hotUpdateLevel levels played: with a hotUpdateLevel of
                // 5, 4 come from here and 1 from the helper.
                user.levelScores.AddRange(Enumerable.Repeat(1000, app.GetInstance<ISettings>().hotUpdateLevel - 1));
                user.levelStars.AddRange(Enumerable.Repeat(1, app.GetInstance<ISettings>().hotUpdateLevel - 1));
                GoToTheMap(app);
                Assert.EndsWith("|ContinousLoginBonus", app.GetInstance<IUIFlow>().screenStack);

                UnityEngine.Object.FindObjectOfType<ContinousLoginBonusView>().OnClose();
                Boot.Run(30);

                Assert.EndsWith("|NewBieActivity", app.GetInstance<IUIFlow>().screenStack);
                // The bonus screen is replaced by the newbie popup and does not stay under it on
                // the stack.
                Assert.DoesNotContain("ContinousLoginBonus", app.GetInstance<IUIFlow>().screenStack);
            });
        }

        // Start on the title as a player who has seen the story and played level 1: to the map and its HUD.
        private static void GoToTheMap(IInjectionBinder app)
        {
            // The user is changed in memory before Start is pressed, so the title's decision sees
            // a player who has seen the story and won level 1 with one star.
            var user = app.GetInstance<IUser>();
            user.storyPlayedData.Add("1");
            user.levelScores.Add(1000);
            user.levelStars.Add(1);
            UnityEngine.Object.FindObjectOfType<IntroView>().OnStart();
            // 120 frames give the map and its HUD time to load, along with any popups that open on
            // arrival.
            Boot.Run(120);
        }

        // The HUD's settings button.
        private static SettingsView OpenSettings(IInjectionBinder app)
        {
            // The same view event as the HUD's button; the assert fails the test at once if the
            // settings screen did not open.
            app.GetInstance<ManagedViewEventSignal>().Dispatch("!ShowSettings");
            Boot.Run(30);
            Assert.EndsWith("|Settings", app.GetInstance<IUIFlow>().screenStack);
            return UnityEngine.Object.FindObjectOfType<SettingsView>();
        }

        [Fact]
        public void SoundAndMusicSwitchedOffInSettingsStayOffAfterARestart()
        {
            var save = AppStart.NewSave();
            var view = OpenSettings(AppStart.StartApp(save));
            // Both switches start on, so a single call each turns them off.
            view.OnSound();
            view.OnMusic();

            // The restart reads both flags from the save, and the AudioService of the new start is
            // expected to have taken them up.
            var again = AppStart.StartApp(save);
            Assert.False(again.GetInstance<IUser>().hasSound);
            Assert.False(again.GetInstance<IUser>().hasMusic);
            var audio = UnityEngine.Object.FindObjectOfType<AudioService>();
            Assert.False(audio.soundEnabled);
            Assert.False(audio.musicEnabled);
        }

        [Fact]
        public void ANameEditedInSettingsIsSavedWhenTheyClose()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            var view = OpenSettings(app);
            // The name set on the view is what OnClose reads and saves.
            view.name = "Mika";
            view.OnClose();
            Boot.Run(30);
            Assert.DoesNotContain("Settings", app.GetInstance<IUIFlow>().screenStack);

            Assert.Equal("Mika", AppStart.StartApp(save).GetInstance<IUser>().userName);
        }

        [Fact]
        public void AnEmptyNameIsRefusedWithTheNoticeAndNotSaved()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            var view = OpenSettings(app);
            // A valid name is saved first, so the check below can show that the empty one leaves
            // it unchanged.
            view.name = "Mika";
            view.OnClose();
            Boot.Run(30);
            view = OpenSettings(app);
            view.name = "";
            view.OnClose();
            Boot.Run(30);

            // The empty name keeps Settings open and puts the common notice on top of it.
            Assert.EndsWith("|Settings|Common", app.GetInstance<IUIFlow>().screenStack);
            // The notice text is compared with the localized bad_words_warning text rather than a
            // fixed string, so the check holds in any language.
            Assert.Equal(app.GetInstance<ILocalizationService>().GetText("bad_words_warning"), app.GetInstance<ICommonConfirm>().descLabel);
            Assert.Equal("Mika", app.GetInstance<IUser>().userName);
            // Both the running app and a fresh start still hold the earlier name, so nothing was
            // saved.
            Assert.Equal("Mika", AppStart.StartApp(save).GetInstance<IUser>().userName);
        }

        [Fact]
        public void AchievementsOpenAfterOneGooglePlaySignInAndShowTheLevelReached()
        {
            // The sign-in outlives an app start; this test's app starts signed out.
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
            var shown = new System.Collections.Generic.List<string>();
            // Only log lines reporting that the achievements UI was shown are collected.
            Application.LogCallback log = (message, stack, type) => { if (message.StartsWith("Social.ShowAchievementsUI")) shown.Add(message); };
            // A new GUID in N format (32 hex digits, no hyphens) gives each run an unused player
            // id.
            Environment.SetEnvironmentVariable("TORREDOR_PLAYER_ID", "gp-" + Guid.NewGuid().ToString("N"));
            Application.logMessageReceived += log;
            try
            {
                // The first tap signs in; the app starts again at level 1's start screen, which unlocks its achievement.
                var app = AppStart.StartOnMap(AppStart.NewSave());
                OpenSettings(app).OnAchivements();
                Boot.Run(30);
                // The first tap only signs in and shows no achievements.
                Assert.Empty(shown);
                Assert.EndsWith("|PreStart|Common", app.GetInstance<IUIFlow>().screenStack);
                UnityEngine.Object.FindObjectOfType<CommonView>().OnConfirmClick();
                // The confirm is clicked and the start screen closed so the settings screen can be
                // opened again over the map.
                app.GetInstance<ManagedViewEventSignal>().Dispatch("PreStart!Close");
                Boot.Run(30);

                var settings = OpenSettings(app);
                settings.OnAchivements();
                Boot.Run(30);
                settings.OnAchivements();
                // Each of the two later taps logs one showing, for level 1's achievement.
                Boot.Run(30);
            }
            finally
            {
                // The log hook and the player id are cleared even if an assert fails, so later
                // tests start without them.
                Application.logMessageReceived -= log;
                Environment.SetEnvironmentVariable("TORREDOR_PLAYER_ID", null);
            }

            // The order and count of the entries matter: exactly two identical lines are expected.
            Assert.Equal(Enumerable.Repeat("Social.ShowAchievementsUI: ACHIEVEMENT_ID_LEVEL_1", 2), shown);
        }

        [Fact]
        public void AHeadChosenFromSettingsIsSaved()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            OpenSettings(app).OnSelectHead();
            Boot.Run(30);
            Assert.EndsWith("|Settings|SelectHead", app.GetInstance<IUIFlow>().screenStack);
            // The last head that differs from the current one is chosen, so the saved value is
            // sure to change.
            var head = UnityEngine.Object.FindObjectsOfType<SelectHeadItem>().Last(i => i.head != null && i.head.id != app.GetInstance<IUser>().head);
            head.OnClick();
            // Clicking an item only selects it; the head is applied by the confirm.
            UnityEngine.Object.FindObjectOfType<SelectHeadView>().OnConfirm();
            Boot.Run(30);

            Assert.EndsWith("|Settings", app.GetInstance<IUIFlow>().screenStack);
            // Confirming returns to Settings, and a fresh start reads the new head from the save.
            Assert.Equal(head.head.id, AppStart.StartApp(save).GetInstance<IUser>().head);
        }

        [Fact]
        public void TheFAQAndFeedbackButtonsOpenTheirPagesForTheLanguage()
        {
            var view = OpenSettings(AppStart.StartApp(AppStart.NewSave()));
            var opened = new System.Collections.Generic.List<string>();
            // Opened URLs are captured from the log with the log prefix cut off.
            Application.LogCallback log = (message, stack, type) =>
            {
                if (message.StartsWith("Application.OpenURL: "))
                {
                    opened.Add(message.Substring("Application.OpenURL: ".Length));
                }
            };
            Application.logMessageReceived += log;
            view.OnFAQ();
            Boot.Run(60);
            view.OnFeedback();
            Boot.Run(60);
            Application.logMessageReceived -= log;

            // Each button opens exactly one page, in the order pressed.
            Assert.Equal(2, opened.Count);
            Assert.StartsWith("http://faq.example/en?SBSID=", opened[0]);
            Assert.StartsWith("http://feedback.example/en?SBSID=", opened[1]);
            // The feedback link also carries the language as its final parameter.
            Assert.EndsWith("&ra=en", opened[1]);
        }

        [Fact]
        public void AConfirmedLanguageSwitchReloadsTheTextsAndRestartsAtTheLevel()
        {
            var save = AppStart.NewSave();
            var app = AppStart.StartApp(save);
            // Before the switch the English text is loaded.
            Assert.Equal("Quit", app.GetInstance<ILocalizationService>().GetText("button_quit"));
            GoToTheMap(app);
            // Choosing a language only asks for confirmation; nothing changes until the common
            // view is confirmed.
            OpenSettings(app).OnSetLanguage("jp");
            Boot.Run(30);
            UnityEngine.Object.FindObjectOfType<CommonView>().OnConfirmClick();
            // 120 frames cover the text reload and the return to the map.
            Boot.Run(120);

            Assert.Equal("\u3084\u3081\u308b", app.GetInstance<ILocalizationService>().GetText("button_quit"));
            // After the reload the app returns to the map with the start screen of level index 1
            // open.
            Assert.Equal("WorldMap|BottomAppHUD|AppHUD|PreStart", app.GetInstance<IUIFlow>().screenStack);
            Assert.Equal(1, app.GetInstance<ILevelList>().currentLevelIndex);
            AppStart.StartApp(save);
            // A new start keeps the chosen language in the font container, so the switch was
            // persisted.
            Assert.Equal("jp", LocalFontContainer.Instance.language);
        }
    }
}
