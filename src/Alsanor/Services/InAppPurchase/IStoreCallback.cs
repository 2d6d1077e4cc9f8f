/*
 * Defines the callback a store implementation reports into, covering products, purchase results,
 * setup failure, deferrals, consumption and native logs, plus a legacy listener that receives only
 * successful product ids.
 */
using System.Collections.Generic;

namespace Alsanor.Services.InAppPurchase {

	public interface IDeprecatedStoreListener {
		void OnTransactionSucceeded (string productId);
	}

	public interface IStoreCallback {
	
		void OnProductsRetrieved(List<Product> products);
		
		void OnPurchaseFailed(PurchaseFailureDescription desc);
		
		void OnPurchaseSucceeded(Transaction transaction);
		
		void OnSetupFailed(InitializationFailureReason reason);

		void OnLogNativeMessage (UnityEngine.LogType type, string message);

		void OnPurchaseDeferred (string productId);

		void OnTransactionConsumed (string productId);

	}

}
