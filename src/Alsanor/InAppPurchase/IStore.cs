/*
 * Defines the store facade the game uses for in-app purchases. A caller assigns its handlers
 * through the write-only event properties, calls Setup with the store init data, and then reads
 * products and queryState or calls Purchase with a product id. Results come back through those
 * handlers, not return values: a product list with its query state when loading ends, and a
 * succeeded, deferred, cancelled or failed report for a purchase. Validation before granting is
 * delegated to the ShouldFinishTransaction handler, which answers later through a promise.
 */
using System;

namespace Alsanor.InAppPurchase {

	/// <summary>
	/// The callback delegate used when product
	/// fetching is completed.
	/// 1st argument (Product[]) - List of products available for fetching
	/// 2nd argument (ProductQueryState) - state of product query
	/// </summary>
	public delegate void ProductsLoadedEventHandler( Alsanor.Services.InAppPurchase.Product[] products, ProductQueryState state );


	/// <summary>
	/// Reason codes carried by TransactionFailedEventHandler. Numbering starts at one, so zero is
	/// not a valid code, and Unknown covers whatever the other codes do not name.
	/// </summary>
	public enum TransactionErrorCode
	{
		ProductNotAvailable = 1,
		PaymentNotAllowed = 2,
		ValidationError = 3,
		Unknown = 4,
	}

  /// <summary>
	/// Called when a purchase attempt fails
	/// 1) productId
	/// 2) TransactionErrorCode 
	/// Any client code that needs to be notifed when this event occurs 
	/// can register against this handler.  
	/// The arguemnts of the event will contain the productID  
	/// for the product that failed to purchase and the TransactionErrorCode
	/// that indicates the reason why.
	/// </summary>

	public delegate void TransactionFailedEventHandler( string productId, TransactionErrorCode errorCode, string message );

	
  /// <summary>
	/// 1) productId
	/// </summary>
	public delegate void TransactionCancelledEventHandler( string productId, string message );


   /// <summary>
	/// 1) productId
	/// </summary>
	public delegate void TransactionDeferredEventHandler(string productId);

	/// <summary>
	/// Called when a purchase attempt is successful is deemed valid
	/// 
	/// 1) productId
	/// 
	/// Any client code that needs to be notifed when this event occurs 
	/// can register against this handler.  
	/// The productId in the event will contain the productID  
	/// for the product that was successfully purchased and / or validated.
	/// </summary>
	public delegate void TransactionSucceededEventHandler( string productId );


	/// <summary>
	/// Called when a native message is logged by the native store. E.g. the Google Play Store Plugin will relay messages as determined by Android LogCat Priorities <a href="https://developer.android.com/reference/android/util/Log.html">here</a> 
	///
	/// Type: One of UnityEngine.LogType (assert, debug, error, info, verbose, warning)
	/// Message: message relayed from native store's logger.
	/// 
	/// </summary>
	public delegate void LogNativeMessageEventHandler (UnityEngine.LogType level, string message);


	/// <summary>
	/// Used to configure a strategy for transaction validation before the product will be granted to the user.
	/// </summary>
	public delegate Promises.Promise<bool> ShouldFinishTransactionEventEventHandler ( Alsanor.Services.InAppPurchase.Transaction transaction );

	/// <summary>
	/// Every handler property is set-only, so callers cannot read the current handler back or add
	/// to it with +=, because compound assignment needs a getter.
	/// </summary>
	public interface IStore {

		ProductsLoadedEventHandler  ProductsLoadedEvent { set; }

		/// <summary>
		/// The promise lets a check such as server receipt validation finish asynchronously, and
		/// its bool decides whether the transaction is finished.
		/// </summary>
		ShouldFinishTransactionEventEventHandler ShouldFinishTransactionEvent { set; }
		TransactionSucceededEventHandler TransactionSucceededEvent { set; }
		TransactionDeferredEventHandler TransactionDeferredEvent { set; }
		TransactionCancelledEventHandler TransactionCancelledEvent { set; }
		TransactionFailedEventHandler TransactionFailedEvent { set; }

		LogNativeMessageEventHandler LogNativeMessageEvent { set; }

		void Setup(StoreInitData data);

		/// <summary>
		/// Takes only an id; the outcome arrives through the transaction handlers rather than a
		/// return value.
		/// </summary>
		void Purchase(string productId);

		/// <summary>
		/// Products and queryState can be polled as well as delivered through ProductsLoadedEvent.
		/// </summary>
		Alsanor.Services.InAppPurchase.Product[] products { get; }

		ProductQueryState queryState { get; }
	}
}
