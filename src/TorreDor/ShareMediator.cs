/*
 * Drives the invite screen. It turns the invite settings and the user's invited friends and taken
 * rewards into the view's two reward lists, its progress bar and its progress text. It pays a
 * reward the player takes, and it posts invites to Facebook, Line or Twitter. WireUp hooks the
 * view's buttons and the invite-data signal, so RefreshInviteData runs again whenever that signal
 * fires; TearDown unhooks the same set. Taking a reward writes into the user's own reward arrays,
 * so the next refresh still shows that reward as Finish.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pitaya.Services;
using SWorker;

namespace TorreDor
{
    public class ShareMediator : ManagedMediator<IShareView>
    {
        [Inject]
        public IUser user { set; get; }

        [Inject]
        public ICommonConfirm commonConfirmContext { set; get; }

        [Inject]
        public IPitayaService pitaya { set; get; }

        [Inject]
        public ISettings settings { set; get; }

        [Inject]
        public IRewardHelper rewardHelper { set; get; }

        [Inject]
        public IRewardDic rewardDic { set; get; }

        [Inject]
        public SaveUserSignal saveUser { set; get; }

        [Inject]
        public UpdateInviteFriendDataSignal updateInviteData { set; get; }

        protected override void WireUp()
        {
			view.onCancel += OnCancel;
            view.onFaceBook += OnFaceBook;
            view.onLine += OnLine;
            view.onTwitter += OnTwitter;
            view.onRank += OnRank;
            view.onGetNumAward += OnGetNumAward;
            view.onGetLevelAward += OnGetLevelAward;
            updateInviteData.AddListener(RefreshInviteData);
            base.WireUp();
        }

        protected override void TearDown()
        {
			view.onCancel -= OnCancel;
            view.onFaceBook -= OnFaceBook;
            view.onLine -= OnLine;
            view.onTwitter -= OnTwitter;
            view.onRank -= OnRank;
            view.onGetNumAward -= OnGetNumAward;
            view.onGetLevelAward -= OnGetLevelAward;
            updateInviteData.RemoveListener(RefreshInviteData);
            base.TearDown();
        }

        public override void RefreshView()
        {
            audioService.Play(AudioId.MenuAppearance);
            RefreshInviteData();
        }

        /// <summary>
        /// Fills the rewards from the invited friends the ranking fetched (user.inviteFriends): an
        /// invite-count reward (settings.inviteGift, paid with inviteGiftReward) is reached by that many
        /// invited friends, a friend-level reward (inviteLevelGift, paid with inviteLevelGiftReward) by
        /// one invited friend at that level; user.inviteReward marks the ones taken.
        /// </summary>
        void RefreshInviteData()
        {
            int count = user.inviteFriends.Count;
            // An empty inviteGift gives a max of 1, so the progress division below never divides
            // by zero; for example, gifts 1, 5, 10 give a max of 10.
            int max = settings.inviteGift.Count == 0 ? 1 : settings.inviteGift.Max();
            // Count rewards are reached by the number of invited friends, and level rewards by any
            // single friend at or above the needed level.
            FillAwards(view.friendNumAward, settings.inviteGift, settings.inviteGiftReward, user.inviteReward.friendNumReward, need => count >= need);
            FillAwards(view.friendLevelAward, settings.inviteLevelGift, settings.inviteLevelGiftReward, user.inviteReward.friendLevelReward, need => user.inviteFriends.Any(f => f.level >= need));
            // With 3 friends and a max of 10, the bar is 0.3 and the text is 3/10; with 12 friends
            // the bar clamps at 1, but the text still reads 12/10.
            view.progress = Mathf.Min(1f, (float)count / max);
            view.progressText = count + "/" + max;
            view.isInviteDataOK = true;
            view.Refresh();
        }

        void FillAwards(List<ShareAward> awards, List<int> needs, List<int> rewards, int[] taken, System.Func<int, bool> reached)
        {
            // The view's list is rebuilt from scratch on every refresh, so no stale entries
            // remain.
            awards.Clear();
            // Only as many rewards as the shortest of needs, rewards and taken are made, so when
            // the config lengths differ the longer lists' tails are dropped.
            for (int i = 0; i < needs.Count && i < rewards.Count && i < taken.Length; i++)
            {
                ShareAward award = new ShareAward();
                award.award = rewardDic.GetItemByID(rewards[i]);
                award.num = needs[i];
                // Taken wins over reached: with needs 1 and 5, taken 1 and 0, and 3 friends, the
                // first reward is Finish and the second is No, since 3 is less than 5.
                award.state = taken[i] > 0 ? ShareAward.State.Finish : reached(needs[i]) ? ShareAward.State.Avilable : ShareAward.State.No;
                award.isDirty = true;
                awards.Add(award);
            }
        }

        void OnGetNumAward(int index)
        {
            GetAward(view.friendNumAward, user.inviteReward.friendNumReward, index);
        }

        void OnGetLevelAward(int index)
        {
            GetAward(view.friendLevelAward, user.inviteReward.friendLevelReward, index);
        }

        /// <summary>
        /// A reached reward is paid once: it is marked taken in the user's invite rewards and saved.
        /// </summary>
        void GetAward(List<ShareAward> awards, int[] taken, int index)
        {
            // A press on an index past the list, or on a reward not yet reached or already taken,
            // is ignored, so a double press pays only once.
            if (index >= awards.Count || awards[index].state != ShareAward.State.Avilable)
            {
                return;
            }
            audioService.Play(AudioId.NeutralButton);
            // taken is the user's own array, so this marks the reward in the user data that
            // saveUser then stores; the state flips before paying, so a repeated press is turned
            // away.
            taken[index] = 1;
            awards[index].state = ShareAward.State.Finish;
            rewardHelper.AddRewardByID(awards[index].award.id, true);
            saveUser.Dispatch(false);
            view.Refresh();
        }

        void OnRank()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!ShowRank");
        }

        void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!Cancel");
        }

        void OnFaceBook()
        {
            Invite(SocialType.Facebook);
        }

        void OnLine()
        {
            Invite(SocialType.Line);
        }

        void OnTwitter()
        {
            Invite(SocialType.Twitter);
        }

        /// <summary>
        /// Fetches the player's invite code for the network, posts the invite (the code and the
        /// invite link of the player's language) there, and tells the server of the share once
        /// it is posted.
        /// </summary>
        void Invite(SocialType socialType)
        {
            audioService.Play(AudioId.NeutralButton);
            pitaya.getInviteCode(socialType, json =>
            {
                // Without an invite id nothing is posted and the press ends silently.
                if (string.IsNullOrEmpty(pitaya.invite_id))
                {
                    return;
                }
                // Only the language jp gets the Japanese link; any other language, or no font
                // container at all, gets the English one.
                bool isJp = (LocalFontContainer.Instance == null ? "" : LocalFontContainer.Instance.language) == "jp";
                string message = localizationService.GetText("code_myID") + pitaya.invite_id + " " + (isJp ? settings.inviteUrlJP : settings.inviteUrlEN);
                if (socialType == SocialType.Facebook)
                {
                    SocialWorker.PostFacebook(message, "", result => OnPosted(socialType, result == SocialWorkerResult.Success));
                }
                else if (socialType == SocialType.Line)
                {
                    SocialWorker.PostLine(message, "", result => OnPosted(socialType, result == SocialWorkerResult.Success));
                }
                else
                {
                    // Twitter needs a login before composing; a compose error counts as not
                    // posted, while a cancel or a login error does nothing.
                    TwitterKit.Unity.Twitter.LogIn(session => TwitterKit.Unity.Twitter.Compose(session, "", message, new string[] { "" },
                        id => OnPosted(socialType, true), error => OnPosted(socialType, false), () => { }), error => { });
                }
            });
        }

        void OnPosted(SocialType socialType, bool posted)
        {
            // The server is told of the share only after a successful post.
            if (posted)
            {
                pitaya.inviteShare(socialType);
            }
        }
    }
}
