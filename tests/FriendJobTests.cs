/*
 * Drives the app through its own views. Each test starts a fresh save, calls view handlers
 * directly and advances frames with Boot.Run so screens and backend replies settle. It then checks
 * the screen stack, the live user, the backend through AppStart.Call and the save file read back
 * through Saved. StartOnMap must run first, since it sets the app, user, uid and friend that the
 * helpers and assertions use.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using PitayaServer;
using strange.extensions.injector.api;
using TorreDor.Host;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // The friend jobs from an app started as Unity starts it, on the map with one friend on the backend stand-in: asking
    // friends for energy, the friends ranking, invites and shares, and the HUD's rewarded video.
    public class FriendJobTests
    {
        private static readonly LocalPitayaServer server = LocalPitayaServer.Shared;

        /// <summary>
        /// Set by StartOnMap: uid is the id the running app stored in PlayerPrefs, and friend is a
        /// second backend player linked to it.
        /// </summary>
        private IInjectionBinder app;
        private IUser user;
        private string uid;
        private string friend;

        // Starts the app on save, puts a new player on the backend as the player's friend and goes on to the map.
        private void StartOnMap(string save)
        {
            app = AppStart.StartApp(save);
            user = app.GetInstance<IUser>();
            uid = PlayerPrefs.GetString("pitaya_user_id", "");
            friend = AppStart.NewPlayer();
            // The friend link is requested as the new player, naming the player's id.
            AppStart.Call("friend/addById", friend, "{\"fid\":\"" + uid + "\"}");
            // A player who has seen the opening story and has a name (the ranking first asks an unnamed player for one).
            user.storyPlayedData.Add("1");
            user.userName = "Player";
            // OnStart is called on the intro view directly, and the 120 frames let the app reach
            // the map before the test goes on.
            UnityEngine.Object.FindObjectOfType<IntroView>().OnStart();
            Boot.Run(120);
        }

        // The user as the save file on disk holds it (its third line is the user's data).
        private static User Saved(string save)
        {
            var saved = new User();
            // Filling a fresh User keeps the check on what reached disk rather than on the live
            // user in memory.
            saved.UpdateLocal(Alsanor.Foundation.Json.JSON.Deserialize(System.IO.File.ReadAllLines(System.IO.Path.Combine(save, "userData"))[2]));
            return saved;
        }

        private void Show(string eventId, int frames = 30)
        {
            app.GetInstance<ManagedViewEventSignal>().Dispatch(eventId);
            // The default 30 frames let a screen open; the ranking callers pass 60.
            Boot.Run(frames);
        }

        private static T Find<T>() where T : UnityEngine.Object
        {
            // Returns one object of the type, so each lookup expects a single instance of that
            // view.
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        [Fact]
        public void AskingFriendsForEnergyPutsTheRequestInTheFriendsInbox()
        {
            StartOnMap(AppStart.NewSave());
            Show("!GetEnergy");
            Find<GetEnergyView>().OnAskFor();
            Boot.Run(60);
            // screenStack joins screen ids with '|', so EndsWith checks the top of the stack.
            Assert.EndsWith("|MFS", app.GetInstance<IUIFlow>().screenStack);
            var view = Find<MFSView>();
            // The player has one friend, so the picker lists that friend alone.
            Assert.Equal(new[] { friend }, view.friends.Select(f => f.uid));

            view.OnSelectAll();
            view.OnSend();
            Boot.Run(30);

            Assert.DoesNotContain("MFS", app.GetInstance<IUIFlow>().screenStack);
            // The mail list is read as the friend and searched as raw JSON text for the request
            // type and its sender.
            Assert.Contains("\"type\":\"ask_heart\",\"sender\":\"" + uid + "\"", AppStart.Call("mail/list", friend));
        }

        [Fact]
        public void WithNoFriendsTheAskForEnergyNoticesButtonLeavesTheRankingOpen()
        {
            // Started through AppStart's own helper, so no friend is added; the name is set so the
            // ranking opens without asking for one.
            app = AppStart.StartOnMap(AppStart.NewSave());
            app.GetInstance<IUser>().userName = "Player";
            AppStart.Tap<AppHUDView>(view => view.OnAddEnergy());
            AppStart.Tap<AddEnergyView>(view => view.OnAskFriends());
            AppStart.Tap<CommonView>(view => view.OnConfirmClick());

            // With no friends, confirming the notice opens the ranking on top of the add-energy
            // screen, which stays below it.
            Assert.EndsWith("|AddEnergy|Rank", app.GetInstance<IUIFlow>().screenStack);
            Assert.True(Find<RankView>().gameObject.activeInHierarchy);
        }

        [Fact]
        public void TheRankingListsTheFriendsTakesAHeartToOneAndSavesTheChosenBanner()
        {
            var save = AppStart.NewSave();
            StartOnMap(save);
            Show("!ShowRank", 60);
            var rank = Find<RankView>();
            // Ordering by uid != uid puts the player first, since false sorts before true, and
            // only the player's entry is local.
            Assert.Equal(new[] { true, false }, rank.friends.OrderBy(f => f.uid != uid).Select(f => f.is_local));
            // Rows without data are empty slots and are passed over.
            var row = UnityEngine.Object.FindObjectsOfType<RankItemView>().First(i => i.data != null && i.data.uid == friend);

            row.OnSendHeart();
            Boot.Run(30);
            // Two banners are added straight to the user so the setting view has two items; the
            // second one picked is "b2", the choice later found in the save.
            user.totalBanners.AddRange(new[] { "b1", "b2" });
            rank.OnClickBannerSetting();
            Boot.Run(30);
            var banners = Find<BannerSettingView>();
            banners.OnClickBannerItem(banners.PanelGrid.GetComponentsInChildren<BannerSettingItem>()[1]);
            Boot.Run(30);
            banners.OnClickComfirm();
            Boot.Run(30);

            Assert.Contains("\"type\":\"heart\",\"sender\":\"" + uid + "\"", AppStart.Call("mail/list", friend));
            // Holds when a new save starts with no friend points and one heart adds exactly
            // sendHeartFriendPoint.
            Assert.Equal(app.GetInstance<ISettings>().sendHeartFriendPoint, user.friendPoint);
            Assert.EndsWith("|Rank", app.GetInstance<IUIFlow>().screenStack);
            // The save on disk must carry both the chosen banner and the points.
            var saved = Saved(save);
            Assert.Equal("b2", saved.currentBanner);
            Assert.Equal(user.friendPoint, saved.friendPoint);
        }

        [Fact]
        public void TwentyTwoFriendsAreListedOnTheRankingsTwoPages()
        {
            StartOnMap(AppStart.NewSave());
            var friends = new System.Collections.Generic.List<string> { friend };
            // Adding 21 players to the one from StartOnMap gives 22 friends; with the player that
            // makes 23 rows, 20 on the first page and 3 on the second.
            for (var i = 0; i < 21; i++)
            {
                friends.Add(AppStart.NewPlayer());
                // friends[i + 1] is the player just added, since the list began with one entry.
                AppStart.Call("friend/addById", friends[i + 1], "{\"fid\":\"" + uid + "\"}");
            }
            Show("!ShowRank", 60);
            // The rows are read again after paging, skipping slots with no data.
            Func<string[]> rows = () => Find<RankView>().grid.GetComponentsInChildren<RankItemView>().Where(r => r.data != null).Select(r => r.data.uid).ToArray();
            var first = rows();

            Find<RankView>().OnNextPage();
            Boot.Run(30);

            Assert.Equal(20, first.Length);
            Assert.Equal(3, rows().Length);
            // Both sides are sorted and compared, so every friend and the player must appear
            // exactly once across the two pages.
            Assert.Equal(friends.Concat(new[] { uid }).OrderBy(f => f), first.Concat(rows()).OrderBy(f => f));
        }

        [Fact]
        public void AScreenshotSharedToLineGivesThePageRewardOnceAndAnInviteIsPostedWithTheCode()
        {
            var save = AppStart.NewSave();
            StartOnMap(save);
            var posts = new System.Collections.Generic.List<string>();
            // Posts to LINE show up as log messages, which this handler collects; the finally
            // block detaches it even when a step throws.
            Application.LogCallback log = (message, stack, type) => posts.Add(message);
            Application.logMessageReceived += log;
            try
            {
                Show("!ShowRank", 60);
                Find<RankView>().OnInvite();
                Boot.Run(30);
                Find<ShareView>().OnLine();
                Boot.Run(30);
                // The page id is set before the share screen opens, and that screen is then shared
                // twice.
                app.GetInstance<IUIState>().snsShareState.pageId = 3;
                Show("!ShowSNSShare");
                Find<SNSSelectSpecificView>().ShareLine();
                Boot.Run(30);
                Show("!ShowSNSShare");
                Find<SNSSelectSpecificView>().ShareLine();
                Boot.Run(30);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }

            var code = (string)JsonNode.Parse(AppStart.Call("invite/code", uid))["code"];
            // Exactly one LINE post carries the player's invite code.
            Assert.Single(posts, p => p.StartsWith("SocialWorker: share to LINE") && p.Contains(code));
            // Two shares of page 3 give one reward mail, both in memory and in the save, and the
            // save marks the page as shared.
            Assert.Equal(1, user.localMail.Count(m => m.StartsWith("puzzle_share_3&")));
            var saved = Saved(save);
            Assert.True(saved.IsPageShare(3));
            Assert.Equal(1, saved.localMail.Count(m => m.StartsWith("puzzle_share_3&")));
        }

        [Fact]
        public void AnInviteCountRewardOnTheInviteScreenIsPaidOnce()
        {
            var save = AppStart.NewSave();
            StartOnMap(save);
            // One friend invited (the reward for one invite: reward 2, one diamond); a second for the next reward.
            var settings = app.GetInstance<ISettings>();
            settings.inviteGift = new System.Collections.Generic.List<int> { 1, 2 };
            settings.inviteGiftReward = new System.Collections.Generic.List<int> { 2, 2 };
            var code = (string)JsonNode.Parse(AppStart.Call("invite/code", uid))["code"];
            AppStart.Call("friend/addByCode", AppStart.NewPlayer(), "{\"code\":\"" + code + "\"}");
            // The currency is noted before the reward so the gain of one diamond can be checked.
            var diamonds = user.currency;
            Show("!ShowRank", 60);
            Find<RankView>().OnInvite();
            Boot.Run(30);
            var slots = Find<ShareView>().numAwards;
            // Only one player joined by code, so the one-invite slot is ready and the two-invite
            // slot is not.
            Assert.True(slots[0].getButton.activeSelf);
            Assert.False(slots[1].getButton.activeSelf);

            // The slot is clicked twice; the single diamond gained and the finish mark show that
            // the second click pays nothing.
            slots[0].OnClick();
            Boot.Run(30);
            slots[0].OnClick();
            Boot.Run(30);

            Assert.Equal(diamonds + 1, user.currency);
            Assert.False(slots[0].getButton.activeSelf);
            Assert.True(slots[0].finishMark.activeSelf);
            // The save records the first slot's reward as taken.
            Assert.Equal(1, Saved(save).inviteReward.friendNumReward[0]);
        }

        [Fact]
        public void TheHudVideoAdPlaysGivesItsMailAndCountsTheViewInTheSave()
        {
            var save = AppStart.NewSave();
            StartOnMap(save);
            var config = app.GetInstance<IAdConfigDic>().GetAdConfig(1);
            var hud = Find<BottomAppHUDView>();
            var finished = 0;
            AdService.Instance.onFinishVedio += () => finished++;

            hud.OnShowVedioAd();
            Boot.Run(30);

            Assert.Equal(1, finished);
            // Local mail entries begin with the mail id and '&', so this prefix picks out the ad's
            // reward.
            Assert.Single(user.localMail, m => m.StartsWith(config.mid + "&"));
            var saved = Saved(save);
            // One view of a new save is saved as a count of 1.
            Assert.Equal(1, saved.lastVedioAdTimes);
            Assert.Single(saved.localMail, m => m.StartsWith(config.mid + "&"));
        }

        [Fact]
        public void TheHudOfferWallOpensAndClosesAndTheMusicComesBack()
        {
            StartOnMap(AppStart.NewSave());
            var finished = 0;
            AdService.Instance.onFinishOfferWall += () => finished++;

            Find<BottomAppHUDView>().OnShowOfferWall();
            Boot.Run(30);

            Assert.Equal(1, finished);
            // After the offer wall closes, no common screen is left on the stack and the music
            // follows the user's own setting.
            Assert.DoesNotContain("Common", app.GetInstance<IUIFlow>().screenStack);
            Assert.Equal(user.hasMusic, Find<AudioService>().musicEnabled);
        }

        // Faults the jobs rest on.

        [Fact]
        public void ADeletedFriendIsOnlyDroppedOnTheBackendOnceTheDeleteIsConfirmed()
        {
            StartOnMap(AppStart.NewSave());
            Show("!ShowRank", 60);
            var row = UnityEngine.Object.FindObjectsOfType<RankItemView>().First(i => i.data != null && i.data.uid == friend);

            row.OnDeleteFriend();
            Boot.Run(30);
            // Closing the confirm cancels the delete, so the friend is still on the backend list.
            Find<ConfirmDeleteFriendView>().OnCloseClick();
            Boot.Run(30);
            Assert.Contains(friend, AppStart.Call("friend/list", uid));
            row.OnDeleteFriend();
            Boot.Run(30);
            Find<ConfirmDeleteFriendView>().OnConfirmClick();
            Boot.Run(30);

            Assert.EndsWith("|Rank", app.GetInstance<IUIFlow>().screenStack);
            Assert.DoesNotContain(friend, AppStart.Call("friend/list", uid));
            // The confirmed delete returns to the ranking and leaves neither player on the other's
            // list.
            Assert.DoesNotContain(uid, AppStart.Call("friend/list", friend));
        }

        [Fact]
        public void AnInviteCodeOfTheirOwnIsRefusedAndAPlayerFoundBySearchIsAddedAfterAnInvite()
        {
            StartOnMap(AppStart.NewSave());
            var inviter = AppStart.NewPlayer();
            // Another player's code is valid; the player's own code is taken to test the refusal.
            var code = (string)JsonNode.Parse(AppStart.Call("invite/code", inviter))["code"];
            var found = AppStart.NewPlayer();
            var own = (string)JsonNode.Parse(AppStart.Call("invite/code", uid))["code"];
            Show("!ShowRank", 60);
            Find<RankView>().OnInputCode();
            Boot.Run(30);
            var input = Find<InviteCodeView>();
            input.codeInput.value = own;
            input.OnInviteCode();
            Boot.Run(30);
            // The refusal shows the localized wrong-self-code text in the common confirm and
            // leaves the Invited flag unset.
            Assert.Equal(app.GetInstance<ILocalizationService>().GetText("invite_tips_wrong_self_code"), app.GetInstance<ICommonConfirm>().descLabel);
            Assert.False(user.IsSetFlag(UserFlag.Invited));

            input.codeInput.value = code;
            input.OnInviteCode();
            Boot.Run(30);
            // A valid code sets the flag and makes the inviter a friend.
            Assert.True(user.IsSetFlag(UserFlag.Invited));
            Assert.Contains(inviter, AppStart.Call("friend/list", uid));
            // The mail count is noted here so the later search add can be shown to bring no new
            // mail.
            var mails = user.localMail.Count;

            // Search finds a player by code and adds that player (not an invite: the player was invited already).
            Show("!ShowSearch");
            var search = Find<SearchView>();
            search.codeInput.value = (string)JsonNode.Parse(AppStart.Call("invite/code", found))["code"];
            search.OnSearch();
            Boot.Run(30);
            Assert.Equal(found, search.data.uid);
            search.OnAddFriend();
            Boot.Run(30);

            Assert.Contains(found, AppStart.Call("friend/list", uid));
            Assert.True(search.addedMark.activeSelf);
            Assert.Equal(mails, user.localMail.Count);
        }

        [Fact]
        public void TheHudVideoAdStopsAtTheDailyCap()
        {
            var save = AppStart.NewSave();
            StartOnMap(save);
            var config = app.GetInstance<IAdConfigDic>().GetAdConfig(1);
            var hud = Find<BottomAppHUDView>();
            // The views the player watched earlier today but the last.
            user.lastVedioAdTimes = config.times - 1;
            // One view short of the cap, the button still takes taps.
            Assert.True(hud.vedioAdCollider.enabled);

            hud.OnShowVedioAd();
            Boot.Run(30);

            // The last allowed view disables the button, labels it with the cm_end text and saves
            // the count at the cap.
            Assert.False(hud.vedioAdCollider.enabled);
            Assert.Equal(app.GetInstance<ILocalizationService>().GetText("cm_end"), hud.vedioBtnLabel.text);
            Assert.Equal(config.times, Saved(save).lastVedioAdTimes);
        }
    }
}
