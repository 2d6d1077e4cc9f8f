/*
 * Mediates the get-energy popup: lists the energy packages, buys one, asks friends for energy.
 */
using System;

namespace TorreDor
{
    /// <summary>
    /// Handlers on the view's events are added in WireUp and removed in TearDown. Both lists must
    /// stay matched, or a handler would stay on the view after teardown.
    /// </summary>
    public class GetEnergyViewMediator : ManagedMediator<IGetEnergyView>
    {
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IPricing pricing { get; set; }

        [Inject]
        public IEnergy energy { get; set; }

        [Inject]
        public BuyEnergySignal buyEnergy { get; set; }

        [Inject]
        public IAdConfigDic adConfigDic { get; set; }

        [Inject]
        public IMFS mfs { get; set; }

        protected override void WireUp()
        {
            view.onCancel += OnCancel;
            view.onAskFor += OnAskFor;
            view.onBuyEnergy += OnBuyEnergy;
            view.onShowVedioAd += OnShowVedioAd;
            view.onVedioAdFinish += OnVedioAdFinish;
        }

        protected override void TearDown()
        {
            view.onCancel -= OnCancel;
            view.onAskFor -= OnAskFor;
            view.onBuyEnergy -= OnBuyEnergy;
            view.onShowVedioAd -= OnShowVedioAd;
            view.onVedioAdFinish -= OnVedioAdFinish;
        }

        public override void RefreshView()
        {
            view.titleText = localizationService.GetText("ui_addenergy_title");
            view.Init(pricing.energyPackages);
            // Whether the video ad button shows depends only on adConfigDic.IsAdOn(). Both time
            // arguments get the current time.
            view.SetVedioAdActive(adConfigDic.IsAdOn(), DateTime.Now, DateTime.Now, false);
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            // Esc runs the base handling first and then acts like the cancel button, with the same
            // sound and Cancel event.
            OnCancel();
        }

        void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch(PopupActionEvent.Cancel);
        }

        void OnAskFor()
        {
            audioService.Play(AudioId.NeutralButton);
            // mfs.type is set before AskFriends is dispatched, so the friend request that follows
            // is typed as an energy ask.
            mfs.type = "ask_for_energy";
            managedViewEvent.Dispatch(PopupActionEvent.AskFriends);
        }

        void OnBuyEnergy(int index)
        {
            audioService.Play(AudioId.NeutralButton);
            // The index must fall inside pricing.energyPackages. The package is stored before the
            // price check, so energy.currentPackage holds the chosen package even when the player
            // cannot afford it.
            energy.currentPackage = pricing.energyPackages[index];
            // With a price of 30 and a currency of 20, the AddCurrency popup opens and nothing is
            // bought. A currency of 30 or more goes on to the purchase.
            if (user.currency < energy.currentPackage.price)
            {
                managedViewEvent.Dispatch(PopupActionEvent.AddCurrency);
                return;
            }
            // The signal carries only true. The package to buy reaches the purchase through
            // energy.currentPackage.
            buyEnergy.Dispatch(true);
        }

        void OnShowVedioAd()
        {
            // Music and sound are muted before the ad is confirmed. OnVedioAdFinish later restores
            // the user's saved settings.
            audioService.SetUserPreferences(false, false);
            view.ConfirmShowVedioAd();
        }

        void OnVedioAdFinish()
        {
            audioService.SetUserPreferences(user.hasMusic, user.hasSound);
        }
    }
}
