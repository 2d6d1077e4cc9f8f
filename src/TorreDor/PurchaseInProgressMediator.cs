/*
 * Mediates the purchase-in-progress notice, setting its localized info text before it shows.
 */
namespace TorreDor
{
    public class PurchaseInProgressMediator : ManagedMediator<IPurchaseInProgressView>
    {
        protected override void OnShow()
        {
            view.infoText = localizationService.GetText("ui_purchase_in_progress_info");
            base.OnShow();
        }
    }
}
