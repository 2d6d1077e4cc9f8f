/*
 * Drives the rate-us prompt. OnShow fills the view's four labels from localization before the base
 * show, and both buttons end by dispatching a screen-specific RestartCleanup and then a global
 * Restart.
 */
using strange.extensions.mediation.impl;
using UnityEngine;

namespace TorreDor
{
    public class RateUsMediator : ManagedMediator<IRateUsView>
    {
        [Inject]
        public ISettings settings { get; set; }

        protected override void WireUp()
        {
            view.onRateUs += OnRateUs;
            view.onDecline += OnDecline;
        }

        protected override void TearDown()
        {
            view.onRateUs -= OnRateUs;
            view.onDecline -= OnDecline;
        }

        protected override void OnShow()
        {
            view.titleText = localizationService.GetText("ui_rate_us_title");
            view.captionText = localizationService.GetText("ui_rate_us_caption");
            view.rateUsText = localizationService.GetText("button_rate_us");
            view.declineText = localizationService.GetText("button_decline");
            base.OnShow();
        }

        private void OnRateUs()
        {
            // The restart events go out before the store page opens; an empty rateUsURL only
            // restarts.
            Quit();
            if (settings.rateUsURL != "") {
                Application.OpenURL(settings.rateUsURL);
            }
        }

        private void OnDecline()
        {
            Quit();
        }

        private void Quit()
        {
            managedViewEvent.Dispatch(_screenId + "!RestartCleanup");
            managedViewEvent.Dispatch("!Restart");
        }

    }
}
