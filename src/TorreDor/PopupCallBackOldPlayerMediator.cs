/*
 * Mediates the welcome-back popup. Showing it plays the appearance sound and picks the picture for
 * the current language, or an empty name when no font container exists. Closing, by button or back
 * key, gives the reward if one is still owed, closes the screen and then asks for the newbie
 * activity popup when that is pending.
 */
using System;
using Pitaya.Services;

namespace TorreDor
{
    public class PopupCallBackOldPlayerMediator : ManagedMediator<IPopupCallBackOldPlayerView>
    {
        [Inject] public IUser user { get; set; }
        [Inject] public IPitayaService pitaya { get; set; }
        [Inject] public ICallBackActivityConfig callBackActivityConfig { get; set; }
        [Inject] public IRewardHelper rewardHelper { get; set; }
        [Inject] public SaveUserSignal saveUser { get; set; }

        protected override void WireUp()
        {
            view.onClose += OnClose;
        }

        protected override void TearDown()
        {
            view.onClose -= OnClose;
        }

        protected override void OnShow()
        {
            audioService.Play(AudioId.MenuAppearance, true);
            view.SetLangPic(LocalFontContainer.Instance == null ? "" : LocalFontContainer.Instance.language);
            base.OnShow();
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            OnClose();
        }

        void OnClose()
        {
            audioService.Play(AudioId.NeutralButton, true);
            // The welcome-back reward is given once per offTime, counted in the same shifted
            // server time WorldMapMediator checks it with.
            if (user.shouldShowCallBack)
            {
                // The flag is cleared before the reward is added, so a second close in the same
                // run skips this block and gives nothing more.
                user.shouldShowCallBack = false;
                // Estimates the current server time as the last synced server date plus the real
                // seconds that have passed since that sync.
                DateTime curDate = pitaya.serverDate.AddSeconds(UnityEngine.Time.realtimeSinceStartup - pitaya.gameTimeOfLastSynServer);
                user.callBackLastRewardedTime = Alsanor.ThreadSafe.Time.EpochTime(curDate.AddHours(-9));
                rewardHelper.AddRewardByID(callBackActivityConfig.rewardItem_id);
                saveUser.Dispatch(true);
            }
            managedViewEvent.Dispatch(_screenId + "!Close");
            if (user.shouldShowNewBieActivity)
            {
                managedViewEvent.Dispatch("!ShowNewBieActivity");
            }
        }
    }
}
