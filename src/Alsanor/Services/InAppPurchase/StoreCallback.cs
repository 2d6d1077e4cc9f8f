/*
 * Translates store events into listener calls. Retrieved products are stored on the controller
 * before the listener hears that initialization finished, so later lookups by id work. Purchase
 * results are matched to Products by id. A successful purchase that the listener marks Complete is
 * confirmed at once; otherwise it stays pending.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alsanor.Services.InAppPurchase
{
	public class StoreCallback : IStoreCallback
	{
		readonly IStoreController _storeController;
		readonly IStoreListener _storeListener;

		public StoreCallback(IStoreController controller, IStoreListener listener)
		{
			_storeController = controller;
			_storeListener = listener;
		}

		public void OnProductsRetrieved(List<Product> products)
		{
			// Must precede OnInitialized so the listener receives a controller with products
			// already loaded.
			_storeController.Products = products;
			_storeListener.OnInitialized(_storeController);
		}

		public void OnPurchaseFailed(PurchaseFailureDescription desc)
		{
			_storeListener.OnPurchaseFailed(
				new PurchaseFailedEventArgs
			{
				message = desc.message,
				purchasedProduct = GetProductForId(desc.productId),
				reason = desc.reason
			});
		}
			
		public void OnPurchaseSucceeded(Transaction transaction)
		{
			var product = GetProductForId(transaction.productId);
            // The product may be null if the transaction's id is not in the retrieved list.
            var res = _storeListener.ProcessPurchase(
                new PurchaseEventArgs
                {
                    purchasedProduct = product,
                    transaction = transaction
                });


            // see https://github.com/Unity-Technologies/unity-purchasing-sample/wiki/Understanding-ProcessPurchaseResult-in-UnityIAP
            if (res == PurchaseProcessingResult.Complete)
			{
                // consume the product right away (it will no longer be pending)
				_storeController.ConfirmPendingPurchase(product);
			}

            // in pending state (or because it's not consumable) the product will stay pending until
            // ConfirmPendingPurchase is called with the respective product
            // in StoreController. 
		}

		public void OnSetupFailed(InitializationFailureReason reason)
		{
			_storeListener.OnInitializedFailed(reason);
		}

		public void OnLogNativeMessage(UnityEngine.LogType type, string message)
		{
			_storeListener.OnLogNativeMessage(type, message);
		}
			
		public void OnPurchaseDeferred(string productId)
		{
			_storeListener.OnPurchaseDeferred(productId);
		}

		public void OnTransactionConsumed(string productId)
		{
            // Only listeners that also implement IDeprecatedStoreListener hear about consumption;
            // other listeners get nothing.
            var deprecatedListener = _storeListener as IDeprecatedStoreListener;
            if (deprecatedListener != null)
            {
                deprecatedListener.OnTransactionSucceeded(productId);
            }
        }

        Product GetProductForId(string productId){
            // Returns the first product whose id matches, or null when none does.
            return _storeController.Products.FirstOrDefault(p => {return p.productId == productId;});
        }
	}
}
