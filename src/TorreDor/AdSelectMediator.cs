/*
 * Mediates the ad selection dialog: video ad, offer wall and the keep-online reward.
 */
using System;

namespace TorreDor
{
    /// <summary>
    /// Mutes music and sound while a video ad or the offer wall runs, and puts back the user's own
    /// settings when either finishes. It also pays out the keep-online reward. On refresh, the
    /// current time is passed as both now and the open time, so the video button is open as soon as
    /// the ad config turns ads on.
    /// </summary>
    public class AdSelectMediator : ManagedMediator<IAdSelectView>
    {
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IActivityConfig activity { get; set; }

        [Inject]
        public IAdConfigDic adConfigDic { get; set; }

        [Inject]
        public IOnLineActivityConfigList onLineActivityConfigList { get; set; }

        [Inject]
        public IRewardHelper rewardHelper { get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }

        protected override void WireUp()
        {
            view.onClose += OnClose;
            view.onShowVedioAd += OnShowAd;
            view.onShowOfferWall += OnShowAd;
            view.onVedioAdFinish += OnAdFinish;
            view.onOfferWallFinish += OnAdFinish;
            view.onGetKeepOnlineReward += OnGetKeepOnlineReward;
        }

        protected override void TearDown()
        {
            view.onClose -= OnClose;
            view.onShowVedioAd -= OnShowAd;
            view.onShowOfferWall -= OnShowAd;
            view.onVedioAdFinish -= OnAdFinish;
            view.onOfferWallFinish -= OnAdFinish;
            view.onGetKeepOnlineReward -= OnGetKeepOnlineReward;
        }

        public override void RefreshView()
        {
            view.SetVedioAdActive(adConfigDic.IsAdOn(), DateTime.Now, DateTime.Now);
            int id = user.keepOnlineData.currentId;
            // With both times 0, the view treats the total as complete, so it fills the bar and
            // shows 00:00. The button is enabled only while currentId is non-zero.
            view.SetKeepOnlineState(activity.keepOnline, id != 0, 0, 0);
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            OnClose();
        }

        void OnClose()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch(PopupActionEvent.Close);
        }

        void OnShowAd()
        {
            audioService.SetUserPreferences(false, false);
        }

        void OnAdFinish()
        {
            audioService.SetUserPreferences(user.hasMusic, user.hasSound);
        }

        void OnGetKeepOnlineReward()
        {
            // An id of 0 means nothing is waiting to be claimed. This check also stops a repeat
            // tap after the id is cleared below.
            if (!activity.keepOnline || user.keepOnlineData.currentId == 0)
            {
                return;
            }
            OnLineItemConfig item = onLineActivityConfigList.GetItemById(user.keepOnlineData.currentId);
            rewardHelper.AddRewardByID(item.rewardId, true);
            // Moving the id to hasGotId and zeroing currentId before saving keeps the reward from
            // being paid twice and disables the button on the refresh.
            user.keepOnlineData.hasGotId = user.keepOnlineData.currentId;
            user.keepOnlineData.currentId = 0;
            saveUser.Dispatch(false);
            RefreshView();
        }
    }
}
