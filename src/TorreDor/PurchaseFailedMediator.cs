/*
 * Drives the purchase-failed screen: when shown, it fills the view's title and info texts from
 * localization. On retry, it closes the screen, announces a payment start and asks the payment
 * service to retry the purchase. On close, it reports failure to any waiting completion handler.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace TorreDor
{
    public class PaymentServiceStatusChangedSignal : Signal<PaymentService.ProductStatusUpdate> { }

    public class PurchaseFailedMediator : ManagedMediator<IPurchaseFailedView>
    {
        [Inject]
        public IPaymentService payment { get; set; }

        [Inject]
        public IBuyCurrencyEnvironment buyCurrencyEnvironment { get; set; }

        /// <summary>
        /// TearDown removes these same two handlers; each one added here must be removed there, or
        /// the view keeps calling this mediator.
        /// </summary>
        protected override void WireUp()
        {
            view.onRetry += OnRetry;
            view.onClose += OnClose;
        }

        protected override void TearDown()
        {
            view.onRetry -= OnRetry;
            view.onClose -= OnClose;
        }

        protected override void OnShow()
        {
            // The texts are assigned before base.OnShow and reach the labels only when Refresh
            // copies them.
            view.titleText = localizationService.GetText("ui_purchase_failed_title");
            view.infoText = localizationService.GetText("ui_purchase_failed_info");
            base.OnShow();

            view.Refresh();
        }

        void OnRetry()
        {
            audioService.Play(AudioId.NeutralButton, true);
            // The close event for this screen goes out before the payment-start event and the
            // retry call.
            managedViewEvent.Dispatch(_screenId + "!Close");
			managedViewEvent.Dispatch("!PaymentStarted");
            payment.RetryToBuy();
        }

        void OnClose()
        {
            audioService.Play(AudioId.NeutralButton, true);
            // Passing false reports the purchase as not completed; with no handler set, the button
            // only plays its sound.
            if (buyCurrencyEnvironment.completeHandler != null)
            {
                buyCurrencyEnvironment.completeHandler(false);
            }
        }
    }
}
