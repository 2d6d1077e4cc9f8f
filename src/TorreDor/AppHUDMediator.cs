/*
 * Mediates the top bar: pushes coin, currency, lives and energy from the user and opens the
 * add-currency, add-energy, add-coin and settings screens.
 */
using System;

namespace TorreDor
{
    /// <summary>
    /// Ties the top bar to the user model. WireUp subscribes RefreshView to UpdateAppUISignal and
    /// the four button handlers to the view events, and TearDown removes each one again, so a
    /// handler added in one must be removed in the other. Each handler plays the neutral button
    /// sound id and then sends its target through managedViewEvent: one as a PopupActionEvent and
    /// three as strings.
    /// </summary>
    public class AppHUDMediator : ManagedMediator<IAppHUDView>
    {
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IActivityConfig activity { get; set; }

        [Inject]
        public UpdateAppUISignal updateAppUI { get; set; }

        protected override void WireUp()
        {
            updateAppUI.AddListener(RefreshView);
            view.onAddCurrency += OnAddCurrency;
            view.onAddEnergy += OnAddEnergy;
            view.onAddCoin += OnAddCoin;
            view.onSetting += OnSetting;
        }

        protected override void TearDown()
        {
            updateAppUI.RemoveListener(RefreshView);
            view.onAddCurrency -= OnAddCurrency;
            view.onAddEnergy -= OnAddEnergy;
            view.onAddCoin -= OnAddCoin;
            view.onSetting -= OnSetting;
        }

        /// <summary>
        /// The view setters only store values, so Refresh must come after them to put the values on
        /// the labels. SetActivity switches the sale tags by itself.
        /// </summary>
        public override void RefreshView()
        {
            view.coinText = user.coin.ToString();
            view.currencyText = user.currency.ToString();
            view.lives = user.lives;
            view.energy = user.energy.ToString();
            view.SetActivity(activity);
            view.Refresh();
        }

        void OnAddCurrency()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch(PopupActionEvent.AddCurrency);
        }

        void OnAddEnergy()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!AddEnergy");
        }

        void OnAddCoin()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!AddCoin");
        }

        void OnSetting()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!ShowSettings");
        }
    }
}
