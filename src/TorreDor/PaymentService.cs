/*
 * Wraps a platform store for in-app purchases. Awake wires up the store callbacks, and each
 * successful product query rebuilds a cache of display prices. When the store has a purchase to
 * finish, the receipt goes to server validation first, and the returned promise carries that
 * outcome. Along the way it dispatches tracking signals, adds device and payment data to the
 * validation parameters, and on success reports JPY revenue to AppsFlyer and Tapjoy.
 * GetStoreInitData reads the id array built by InitProductInfo, so it has to run after it, and
 * every store outcome switches the life-cycle service back to Unity mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Alsanor.InAppPurchase;
using Alsanor.Services.InAppPurchase;

namespace TorreDor {
	public class PaymentService : MonoBehaviour, IPaymentService {
		
		/// <summary>
		/// Its text is the set of characters allowed to stay in a displayed price;
		/// CreateFormattedPrice reads it for every product, so it must be assigned before products
		/// load.
		/// </summary>
		public TextAsset supportCharacterAsset;
		/// <summary>
		/// Dispatched at each payment tracking step without a null check, so it must be set before
		/// any transaction callback fires.
		/// </summary>
		public TrackPaymentSignal trackPaymentSignal { private get; set; }

		/// <summary>
		/// True before Awake has created the store, or when the store reported that payments are
		/// disabled.
		/// </summary>
		public bool paymentsDisabled {
			get { return _store == null || _store.queryState == ProductQueryState.PaymentIsDisabled; }
		}

		/// <summary>
		/// True only after a successful query returned products, because any other query state
		/// empties the list.
		/// </summary>
		public bool hasProductDetails {
			get { return _products.Count != 0; }
		}

		/// <summary>
		/// Product ids in the order InitProductInfo received them; handed to the store through
		/// GetStoreInitData.
		/// </summary>
		private string[] _productIdsArray;
		private List<Product> _products = new List<Product>();
		private LifeCycleService _lifeCyleService;
		private TrackingService _trackingService;
		/// <summary>
		/// Game-side metadata keyed by product id; a later entry with a duplicate id overwrites the
		/// earlier one.
		/// </summary>
		private IDictionary<string, ProductInfo> _productInfoMap = new SortedDictionary<string, ProductInfo>();
		/// <summary>
		/// Filtered store price text per product id, rebuilt from scratch on every successful
		/// query.
		/// </summary>
		private Dictionary<string, string> _idFormattedPriceMap = new Dictionary<string, string>();
		
		private string _lastId;

		private IStore _store;
		
		/// <summary>
		/// The store and all its callbacks are set up first. The life-cycle and tracking services
		/// are optional components on the same object, and every later use checks them for null.
		/// </summary>
		void Awake() {
			_store = Store.GetStore(false);
			_store.ProductsLoadedEvent = OnProductsLoaded;
			_store.ShouldFinishTransactionEvent = OnTransactionShouldFinish;
			_store.TransactionCancelledEvent = OnTransactionCancelled;
			_store.TransactionSucceededEvent = OnTransactionSucceded;
			_store.TransactionFailedEvent = OnTransactionFailed;
			_store.TransactionDeferredEvent = OnTransactionDeferred;

			_lifeCyleService = GetComponent<LifeCycleService>();
			_trackingService = GetComponent<TrackingService> ();
		}

		/// <summary>
		/// Replaces both the map and the id array; a duplicate id appears twice in the array but
		/// only once in the map, holding the last entry.
		/// </summary>
		private void InitProductInfo(List<ProductInfo> productInfos) {
			_productIdsArray = new string[productInfos.Count];
			
			_productInfoMap.Clear ();
			for (int i = 0, length = productInfos.Count; i < length; i++) {
				ProductInfo productInfo = productInfos [i];
				_productInfoMap [productInfo.id] = productInfo;
				_productIdsArray [i] = productInfo.id;
			}
		}

		private StoreInitData GetStoreInitData() {
			return new StoreInitData {
				productIds = _productIdsArray,
				publicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY"
			};
		}

		/// <summary>
		/// Returns the filtered price text; an id with no cached price, such as before the product
		/// list has loaded, gives an empty string and a failed assertion.
		/// </summary>
		public string GetPrice(string id) {
			string priceStr;
			if (!_idFormattedPriceMap.TryGetValue(id, out priceStr)) {
				priceStr = "";
			}
			Log.Assert(priceStr != "", "PAYMENT : COULD NOT FIND PRICE FOR ID = " + id);
			return priceStr;
		}

		/// <summary>
		/// Rounds the store's numeric price to two decimals, so 4.999 becomes 5.0; an unknown id
		/// gives 0.
		/// </summary>
		public float GetPriceAmount(string id) {
			Product product = GetProduct (id);
			if (product != null) {
				return (float) System.Math.Round (product.priceAmount, 2);
			}
			return 0f;
		}

		/// <summary>
		/// Keeps every character of the formatted price that is not a digit, dot or comma, so
		/// "$4.99" gives "$" and "US$ 4.99" gives "US$ " with the space kept.
		/// </summary>
		public string GetPricePrefix(string productID) {
			string price = GetPrice (productID);
			string pricePrefix = "";
			foreach (char c in price) {
				if (c < '0' || c > '9') {
					if (c != '.' && c != ',') {
						pricePrefix += c;
					}
				}
			}
			return pricePrefix;
		}

		public void Buy(string id) {
		}

		/// <summary>
		/// Repeats the purchase for _lastId and does nothing while it is null.
		/// </summary>
		public void RetryToBuy() {
			if (_lastId != null) {
				Buy (_lastId);
			}
		}

		#region StoreEvents

		/// <summary>
		/// On Success it replaces the product list and rebuilds the price cache. Any other state
		/// empties the product list but leaves the price cache as it was, and a warning is logged
		/// only in production builds for LessThanExpected.
		/// </summary>
		private void OnProductsLoaded(Product[] products, ProductQueryState productQueryState) {
			Log.Info("PAYMENT : RECEIVED PRODUCTLIST COUNT = " + (null != products ? products.Length.ToString() : "null") + " / " + _productInfoMap.Count);

			if (productQueryState == ProductQueryState.Success) {
				_products = new List<Product> (products);

				_idFormattedPriceMap.Clear ();
				for (int i = 0; i < _products.Count; i++) {
					Product product = _products[i];
					_idFormattedPriceMap[product.productId] = CreateFormattedPrice (product);
				}
			} else {
				_products.Clear ();
				if (BuildEnvironmentService.type == BuildEnvironmentTypeId.Production && productQueryState == ProductQueryState.LessThanExpected) {
					Log.Warning("PAYMENT : RECEIVED PRODUCT LIST LENGTH DOES NOT MATCH PRODUCT IDENTIFIERS");
				}
			}
		}

		/// <summary>
		/// Keeps only characters found in the supported-characters text, plus spaces: with
		/// supported "0123456789.$", the text "$4.99 USD" becomes "$4.99 ".
		/// </summary>
		private string CreateFormattedPrice(Product product) {
			string formattedPrice = "";
			string supporterCharacters = supportCharacterAsset.text;
			Log.Info ("CreateFormattedPrice: product.priceText:" + product.priceText + " supporterCharacters:" + supporterCharacters);
			foreach (char c in product.priceText) {
				if (supporterCharacters.Contains (c.ToString ()) || c == ' ') {
					formattedPrice += c;
				}
			}
			Log.Info ("CreateFormattedPrice: formattedPrice:" + formattedPrice);
			return formattedPrice;
		}

		/// <summary>
		/// The returned promise resolves true only when server validation reports Success; Failure,
		/// Error or a failed request resolve it false.
		/// </summary>
		private Promises.Promise<bool> OnTransactionShouldFinish(Transaction transaction) {
			Log.Info("PAYMENT : PURCHASE STORE SUCCCESS " + transaction.productId);

			TrackPayment.TrackPaymentData trackPayData = new TrackPayment.TrackPaymentData {
				step = "pre_validation",
				st1 = transaction.productId,
				order_id = transaction.transactionId,
				ec = "",
				em = "",
				reason = ""
			};
			trackPaymentSignal.Dispatch (trackPayData);

			// The background signal is sent before the switch to Unity mode, because after the
			// switch the Native-mode check would no longer match.
			if (ShouldDispatchGotToBackground()) {
				_lifeCyleService.goToBackgroundSignal.Dispatch ();
			}
			
			HandleSetLifeCycleServiceMode (LifeCycleService.Mode.Unity);

			Log.Info("PAYMENT : STARTING PURCHASE VALIDATION " + transaction.productId);

			// Later sources overwrite earlier keys: transaction data first, then tracking-service
			// data, then product fields.
			var parameters = GetTrackingData (transaction.trackingData.ToDictionary (
				k => k.Key, v => v.Value));  // use new instance base dictionary
			AddProductTrackingData (parameters, transaction);

			AddTalkingDataTracking (transaction, "pre_validation");

			var deferedObject = new Promises.Deferred<bool> ();
			var successHandler = new Promises.Promise<Alsanor.Services.Payment.PaymentValidationResult>.Fulfilled((obj) => {
				Alsanor.Services.Payment.PaymentValidationResult res = (Alsanor.Services.Payment.PaymentValidationResult)obj;
				// Starts true so that Success needs no assignment; Failure and Error set it false.
				bool isTransactionComplete = true;
				switch (res) {
				case Alsanor.Services.Payment.PaymentValidationResult.Success:
					{
						Log.Info("PAYMENT : PURCHASE VALIDATION SUCCCESS " + transaction.productId);
						TrackPayment.TrackPaymentData trackPayData_sucess = new TrackPayment.TrackPaymentData {
							step = "product_server_validation_true",
							st1 = transaction.productId,
							order_id = transaction.transactionId,
							ec = "",
							em = "",
							reason = "",
							priceJPY = GetPriceJPY(transaction.productId)
						};
						trackPaymentSignal.Dispatch (trackPayData_sucess);
						
						// Reports revenue only after the server has confirmed the receipt.
						AddTalkingDataTracking (transaction, "product_server_validation_true");
					}
					break;
				case Alsanor.Services.Payment.PaymentValidationResult.Failure:
					{
						Log.Info("PAYMENT : PURCHASE VALIDATION FAILURE " + transaction.productId);
						TrackPayment.TrackPaymentData trackPayData_failed = new TrackPayment.TrackPaymentData {
							step = "product_server_validation_false",
							st1 = transaction.productId,
							order_id = transaction.transactionId,
							ec = "",
							em = "",
							reason = "",
							priceJPY = GetPriceJPY(transaction.productId)
						};
						trackPaymentSignal.Dispatch (trackPayData_failed);
						isTransactionComplete = false;
					}
					break;
				case Alsanor.Services.Payment.PaymentValidationResult.Error:
					{
						Log.Info("PAYMENT : PURCHASE VALIDATION ERROR (1) " + transaction.productId);
						isTransactionComplete = false;
					}
					break;
				}
				deferedObject.Fulfill (isTransactionComplete);
			});
			// A failed validation request is treated the same as an Error result, so the
			// transaction is not complete.
			var errorhandle = new Promises.Promise<Alsanor.Services.Payment.PaymentValidationResult>.Failed((error) => {
				Log.Info("PAYMENT : PURCHASE VALIDATION ERROR (2) " + transaction.productId);
				deferedObject.Fulfill(false);
			});
			
			// Shared base parameters are added last, just before the request is sent.
			var baseParams = Alsanor.Tracking.Tracking.baseParameters;
			if(baseParams != null) {
				baseParams.AddParametersTo(parameters);
			}
			// Validates the purchase as a Google Play receipt from the base64 receipt, its
			// signature and the merged parameters; both handlers are queued to run on the main
			// thread.
			var sbs = Alsanor.Services.SBS.PaymentValidation.ValidateGooglePlayReceiptAsync (transaction.receiptInBase64, transaction.signature, parameters);
			sbs.QueueOnMainThread(successHandler, errorhandle);
			return deferedObject.promise;
		}

		/// <summary>
		/// Only the server-validated step sends anything: an AppsFlyer purchase event with JPY
		/// revenue, plus a Tapjoy purchase when Tapjoy is connected. An id missing from the
		/// metadata reports 0 revenue.
		/// </summary>
		private void AddTalkingDataTracking(Transaction transaction, string step){
			if (step == "product_server_validation_true") {
				float priceJPY = GetPriceJPY (transaction.productId);

				var eventValue = new Dictionary<string, string>();
				eventValue.Add("af_revenue", priceJPY.ToString());
				eventValue.Add("af_content_id", transaction.productId);
				eventValue.Add("af_currency", "JPY");
				eventValue.Add("af_quantity", "1");
				AppsFlyerSDK.AppsFlyer.trackRichEvent("af_purchase", eventValue);

				if(TapjoyUnity.Tapjoy.IsConnected) {
					TapjoyUnity.Tapjoy.TrackPurchase(transaction.productId, "JPY", priceJPY, null);
				}
			}
		}

		private bool ShouldDispatchGotToBackground() {
			return _lifeCyleService != null
			       && _lifeCyleService.mode == LifeCycleService.Mode.Native
			       && _lifeCyleService.state == LifeCycleService.State.Background
			       && _lifeCyleService.goToBackgroundSignal != null;
		}
		
		/// <summary>
		/// Writes the tracking service's payment data into the given dictionary in place,
		/// overwriting existing keys, and returns that same instance.
		/// </summary>
		private Dictionary<string, object> GetTrackingData(Dictionary<string, object> trackingDict) {
			if (_trackingService != null) {
				foreach (KeyValuePair<string, object> trackingData in _trackingService.GetPaymentTrackingData()) {
					trackingDict [trackingData.Key] = trackingData.Value;
				}
			}
			return trackingDict;
		}

		/// <summary>
		/// Price and currency are added only when the store product is known; quantity and the USD
		/// price fall back to 0 for ids without metadata.
		/// </summary>
		private void AddProductTrackingData(Dictionary<string, object> trackingDict, Transaction transaction) {
			var product = GetProduct (transaction.productId);

			trackingDict ["item"] = "gems";

			if (product != null) {
				trackingDict ["price"] = product.priceAmount.ToString ();
				trackingDict ["currency"] = product.currencyCode;
			}
			
			trackingDict ["quantity"] = GetAmount (transaction.productId).ToString ();
			trackingDict ["price_usd"] = GetPriceUSDollars (transaction.productId).ToString ();
			trackingDict ["device"] = Alsanor.Tracking.Parameters.DeviceType.type;
			trackingDict ["osversion"] = Alsanor.Tracking.Parameters.OperatingSystem.version;
			trackingDict ["language"] = Alsanor.Utils.Language.SystemLanguageISOCode (Application.systemLanguage);
			trackingDict ["tscreated"] = Alsanor.ThreadSafe.Time.EpochTime ().ToString ();
			trackingDict ["mid"] = Alsanor.DeviceInfo.DeviceId.uniqueIdentifier;
			trackingDict ["version"] = Alsanor.DeviceInfo.Bundle.version;
			trackingDict ["bvn"] = Alsanor.DeviceInfo.Bundle.build; //Bundle Version Number
		}

		/// <summary>
		/// Linear search of the loaded products, returning null when the list is empty or the id is
		/// absent.
		/// </summary>
		private Product GetProduct(string id) {
			Product product = null;
			for (int i = 0, length = _products.Count; i < length; i++) {
				Product item = _products [i];
				if (item.productId == id) {
					product = item;
					break;
				}
			}
			return product;
		}

		/// <summary>
		/// This and the two price lookups below fall back to 0 when the id was never passed to
		/// InitProductInfo.
		/// </summary>
		private int GetAmount(string productId) {
			int amount = 0;
			ProductInfo productInfo = null;
			_productInfoMap.TryGetValue (productId, out productInfo);
			if (productInfo != null) {
				amount = productInfo.amount;
			}
			return amount;
		}
		
		private float GetPriceUSDollars(string productId) {
			float priceUSDollars = 0.0f;
			ProductInfo productInfo = null;
			_productInfoMap.TryGetValue (productId, out productInfo);
			if (productInfo != null) {
				priceUSDollars = productInfo.priceUSDollars;
			}
			return priceUSDollars;
		}

		/// <summary>
		/// The fixed JPY list price from the metadata, which is reported as revenue in place of the
		/// store's local price.
		/// </summary>
		public float GetPriceJPY(string productId) {
			float priceJPYen = 0.0f;
			ProductInfo productInfo = null;
			_productInfoMap.TryGetValue (productId, out productInfo);
			if (productInfo != null) {
				priceJPYen = productInfo.priceJPYen;
			}
			return priceJPYen;
		}

		/// <summary>
		/// Records the payment with the tracking service before the common completion step.
		/// </summary>
		private void OnTransactionSucceded(string productId) {
			HandleUpdateTrackingService (productId);
			TransactionComplete (PurchaseResult.Success, productId);
		}
		
		private void OnTransactionFailed(string productId, TransactionErrorCode errorCode, string message) {
			Log.Info("PAYMENT : PURCHASE FAILED " + errorCode + " " + message);
			TransactionComplete (PurchaseResult.Failed, productId);
		}
		
		private void OnTransactionCancelled(string productId, string message) {
			TrackPayment.TrackPaymentData trackPayData = new TrackPayment.TrackPaymentData {
				step = "product_cancelled",
				st1 = productId,
				order_id = "",
				ec = "",
				em = message,
				reason = "",
				priceJPY = GetPriceJPY(productId)
			};
			trackPaymentSignal.Dispatch (trackPayData);
			Log.Info("PAYMENT : PURCHASE CANCELLED " + message);
			TransactionComplete (PurchaseResult.Cancelled, productId);
		}
		
		private void OnTransactionDeferred(string productId) {
			Log.Info("PAYMENT : PURCHASE DEFERRED");
			TransactionComplete (PurchaseResult.Deferred, productId);
		}

		private void TransactionComplete(PurchaseResult result, string productId) {
			HandleSetLifeCycleServiceMode (LifeCycleService.Mode.Unity);
		}

		/// <summary>
		/// Records the store's numeric price amount, so a price text with a currency symbol,
		/// such as "$4.99", still records 4.99.
		/// </summary>
		private void HandleUpdateTrackingService(string productIdentifier) {
			if (_trackingService != null) {
				float fPayment = GetPriceAmount (productIdentifier);
				_trackingService.AddPayment (fPayment);
			}
		}

		private void HandleSetLifeCycleServiceMode(LifeCycleService.Mode mode) {
			if (_lifeCyleService != null) {
				_lifeCyleService.mode = mode;
			}
		}

		#endregion

		#region Inner classes

		/// <summary>
		/// Game-side metadata for one product: the gem amount and fixed USD and JPY list prices
		/// used for tracking.
		/// </summary>
		public class ProductInfo {
			public string id { get; set; }
			public int amount { get; set; }
			public float priceUSDollars { get; set; }
			public float priceJPYen { get; set; }
		}

		public enum ProductStatusUpdate {
			NewDataAvailable,
			FailedToRetrieve,
		}

		/// <summary>
		/// Outcome handed to TransactionComplete by each store callback.
		/// </summary>
		public enum PurchaseResult {
			Success,
			Failed,
			Cancelled,
			Deferred
		}
		#endregion
	}
}
