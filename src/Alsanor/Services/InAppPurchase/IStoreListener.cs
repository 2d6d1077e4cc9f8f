/*
 * Defines the listener a store reports to during initialization and purchasing, together with the
 * enums those reports carry. OnInitialized hands over the controller used for later purchases.
 */
using UnityEngine;

namespace Alsanor.Services.InAppPurchase {
	/// <summary>
    /// 
    /// if OnInitializeFailed is received, store should not be used because of error.
    /// </summary>
    public interface IStoreListener
    {
    	void OnInitialized(IStoreController controller);

        void OnInitializedFailed(InitializationFailureReason error);

        /// <summary>
        /// The result tells the store whether the purchase is finished now (Complete) or left open
        /// (Pending) until ConfirmPendingPurchase is called on the controller.
        /// </summary>
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(PurchaseFailedEventArgs e);

		void OnLogNativeMessage(LogType type, string message);

		void OnPurchaseDeferred(string productId);
    }

    public enum InitializationFailureReason {
		PurchasingUnavailable,
	    NoProductsAvailable,
		AppNotKnown
	}

    /// <summary>
    /// Members have implicit values from zero, so ServerSideValidationFailedTryAgainLater, declared
    /// after Unknown, is 8.
    /// </summary>
    public enum PurchaseFailureReason {
	  	PurchasingUnavailable,
	    ExistingPurchasePending,
	    ProductUnavailable,
	    SignatureInvalid,
	    UserCancelled,
	    PaymentDeclined,
		UnknownTransaction,
	    Unknown,
		ServerSideValidationFailedTryAgainLater,
	}

    public enum PurchaseProcessingResult
    {
    	Complete,
    	Pending
    }

    public enum StoreId {
    	UnknownStore,
    	AppleStore,
    	GooglePlayStore
    }
}
