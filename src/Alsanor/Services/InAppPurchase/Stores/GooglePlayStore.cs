/*
 * Implements a store over an IAndroidNativeStore. RetrieveProducts starts native billing, and
 * ProductsLoaded checks the native query state before turning '|'-separated ids into Products
 * built from native JSON. Purchases go through a pending cycle: PaymentSucceeded records the
 * transaction by product id, and FinishTransaction asks native code to consume it. The entry is
 * removed only when native code confirms through TransactionSucceeded. Failure and cancel messages
 * arrive as JSON with "message" and "sku" keys, and configuration setters take effect only if
 * called before Initialize or RetrieveProducts.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.Services.InAppPurchase.Configuration;
using Alsanor.Foundation.Json;
using UnityEngine;
using Alsanor.ThreadSafe.Async;
using System.Globalization;
using System;

namespace Alsanor.Services.InAppPurchase.Stores
{
    public class GooglePlayStore : IUnityStore, IGooglePlayConfiguration
    {
        /// <summary>
        /// Mirrors the int codes returned by the native GetProductQueryState; ProductsLoaded aborts
        /// only on PaymentIsDisabled and Failed.
        /// </summary>
        public enum QueryState : int {
            NotInitialized = -1,
            InProgress = 0,
            Success = 1,
            LessThanExpected = 2,
            PaymentIsDisabled = 3,
            Failed = 4
        };

        readonly IAndroidNativeStore _androidNativeStore;
        IStoreCallback _storeCallback;
        /// <summary>
        /// Passed unchanged to native Initialize in RetrieveProducts; null if SetPublicKey was
        /// never called.
        /// </summary>
        internal string _publicKey;
        bool _verboseLogging = false;
        bool _loggingRelay = false;
        /// <summary>
        /// Keyed by product id, so there is one pending transaction per product; a repeat
        /// PaymentSucceeded for that product overwrites it.
        /// </summary>
        private Dictionary<string, Transaction> pendingTransactions = new Dictionary<string, Transaction>();

        /// <summary>
        /// sets the base64 rsa key of the game. This can be provided by android developer console
        /// at "services and apis / extend app / licensing / public key" (on android store console)
        /// </summary>
        /// <returns>this.</returns>
        public IGooglePlayConfiguration SetPublicKey(string key)
        {
            _publicKey = key;
            return this;
        }

        /// <summary>
        /// Enables the veboseLogging of IndappPurchasing Module messages to the unity log
        /// </summary>
        public IGooglePlayConfiguration EnableVeboseLogging()
        {
            _verboseLogging = true;
            return this;
        }

        /// <summary>
        /// Enables the logging relay of IndappPurchasing Module messages to the Unity log.
        /// </summary>
        /// <remarks>
        /// By default, IndappPurchasing Module messages are sent to standard LogCat and not forwarded to the Unity log (Debug.Log).
        /// </remarks>
        public IGooglePlayConfiguration EnableRelayLoggingToUnity()
        {
            _loggingRelay = true;
            return this;
        }

        public GooglePlayStore(IAndroidNativeStore androidNativeStore = null)
        {
            _androidNativeStore = androidNativeStore ?? new AndroidNativeStore();
        }

        public void Initialize(IStoreCallback callback)
        {
            _storeCallback = callback;

            // Logging flags are only applied here and never turned off, so the Enable methods must
            // be called first.
            if (_verboseLogging)
            {
                _androidNativeStore.SetForceInfoLog(true);
            }
            if (_loggingRelay)
            {
                _androidNativeStore.SetRelayLoggingToUnity(true);
            }
        }

        public void RefreshProductsAndTransactions()
        {
            _androidNativeStore.RefreshProductsAndTransactions();
        }

        public void FinishTransaction(string productId)
        {
            if (pendingTransactions.ContainsKey(productId))
            {
                // The entry stays until TransactionSucceeded confirms, so calling this twice
                // before then asks native code to consume twice.
                _androidNativeStore.ConsumePurchase(productId);
            }
            else
            {
                _storeCallback.OnPurchaseFailed(new PurchaseFailureDescription
                    {reason = PurchaseFailureReason.UnknownTransaction, productId = productId,
                        message = "trying to consume a transaction that is not pending"});
            }
        }

        public void Purchase(string productId, string developerPayload)
        {
            // A product with an unconsumed purchase can't be bought again until its pending entry
            // is removed.
            if (pendingTransactions.ContainsKey(productId))
            {
                _storeCallback.OnPurchaseFailed(new PurchaseFailureDescription{
                    reason = PurchaseFailureReason.ExistingPurchasePending, productId = productId,
                    message = "trying to purchase a transaction that is already pending"});
                return;
            }
            _androidNativeStore.MakePurchase(productId);
        }

        public void RetrieveProducts(string[] products)
        {
            // Native billing starts here, not in Initialize, and receives the ids, the companion
            // object name for callbacks and the public key.
            _androidNativeStore.Initialize(products, AlsanorPurchasing.CompanionGameObjectName, _publicKey);
        }

        public void ProductsLoaded(string productIds)
        {
            GooglePlayStore.QueryState state = getInternalQueryState();
            // PaymentIsDisabled maps to PurchasingUnavailable and Failed to AppNotKnown; every
            // other state, including InProgress and LessThanExpected, goes on to the product
            // check.
            switch (state)
            {
                case GooglePlayStore.QueryState.PaymentIsDisabled:
                    _storeCallback.OnSetupFailed(InitializationFailureReason.PurchasingUnavailable);
                    return;
                case GooglePlayStore.QueryState.Failed:
                    _storeCallback.OnSetupFailed(InitializationFailureReason.AppNotKnown);
                    return;
            }

            //InAppBilling initialized now check products
            if (String.IsNullOrEmpty(productIds))
            {
                _storeCallback.OnSetupFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            // Each id triggers a native GetProductData call, so "gold|gems" yields two Products.
            _storeCallback.OnProductsRetrieved(GetProductsFromIds(productIds));
        }

        public void PaymentSucceeded(string purchaseJson)
        {
            Transaction transaction = getTransaction(purchaseJson);
            // Recorded before the callback, so a FinishTransaction reached from inside it finds
            // the entry.
            pendingTransactions[transaction.productId] = transaction;
            _storeCallback.OnPurchaseSucceeded(transaction);
        }

        public void TransactionSucceeded(string productId)
        {
            // The callback fires even for an id with no pending entry, since Remove on a missing
            // key just returns false.
            _storeCallback.OnTransactionConsumed(productId);
            pendingTransactions.Remove(productId);
        }

        public void TransactionCancelled(string productId)
        {
            // The argument is parsed as a JSON object, and its "sku" becomes the product id.
            var dict = JSON.Deserialize(productId);
            _storeCallback.OnPurchaseFailed(new PurchaseFailureDescription {
                message = dict.GetString("message"),
				productId = dict.GetString("sku"),
				reason = PurchaseFailureReason.UserCancelled
            });
        }

        public void TransactionFailed(string productIdAndErrorCode)
        {
            var dict = JSON.Deserialize(productIdAndErrorCode);
            // The reason is always Unknown here; only the native message text varies.
            _storeCallback.OnPurchaseFailed(new PurchaseFailureDescription {
                message = dict.GetString("message"),
				productId = dict.GetString("sku"),
				reason = PurchaseFailureReason.Unknown
			});
        }

        public void LogNativeMessage(LogType type, string message)
        {
            _storeCallback.OnLogNativeMessage(type, message);
        }

        QueryState getInternalQueryState()
        {
            return _androidNativeStore.GetProductQueryState();
        }

        Transaction getTransaction(string purchaseJson)
        {
            var wrapper = JSON.Deserialize(purchaseJson);
            // rawData is itself a JSON string: it is kept whole as the receipt and also parsed for
            // productId, orderId and purchaseTime.
            var rawDataJson = JSON.Deserialize((string)wrapper["rawData"]);
            JSONNode dict = rawDataJson;
            
            var result = new Transaction
            {
                productId = (string)dict["productId"],
                transactionId = (string)dict["orderId"],
                receiptInBase64 = (string)wrapper["rawData"],
                signature = (string)wrapper["signature"],
                storeId = StoreId.GooglePlayStore
            };

            // if the orderId is missing, the purchase time combined with the
            // product id is used as the transaction id instead.
            if(String.IsNullOrEmpty(result.transactionId)){
                // For example, purchaseTime "1500" and product "gems" give "1500gems".
                string fallbackPurchaseToken = (string)dict["purchaseTime"] + result.productId;
                result.transactionId = (fallbackPurchaseToken);
            }

            // Another native lookup; the resulting price data only feeds trackingData.
            var product = GetProductById(result.productId);
            if(product != null){
                //prices and other info for data/analytics
                CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");
                // Formats the float price with '.' and no group separator, whatever the device
                // locale.
                culture.NumberFormat.NumberGroupSeparator = "";
                result.trackingData["price"] =  product.priceAmount.ToString(culture);
                result.trackingData["currency"] = product.currencyCode;
                result.trackingData["price_currency_code"] =  product.currencyCode;
                // Unlike the Apple path, micros are copied from the store's own string rather than
                // recomputed from the float.
                result.trackingData["price_amount_micros"] = product.priceAmountMicros.ToString();
            }

            return result;
        }

        protected virtual Product productFromJsonString(string jsonData)
        {
            var productinfo = JSON.Deserialize(jsonData);
            // Defaults to "0" when the key is absent, giving a price of 0.
            string microsPrice = "0";
            if(productinfo.HasKey("price_amount_micros")){
                microsPrice = productinfo["price_amount_micros"].AsString();
            }

            // priceAmount is derived from the micros string: "990000" / 1E6f gives about 0.99.
            return new Product {
	            currencyCode = (string)productinfo["price_currency_code"],
	            productId = (string)productinfo["productId"],
	            title = (string)productinfo["title"],
	            description = (string)productinfo["description"],
	            priceText = (string)productinfo["price"],
                priceAmountMicros = microsPrice,
				priceAmount = float.Parse(microsPrice) / 1E6f
            };
        }

        Product GetProductById(string productId)
        {
            // Crosses JNI on every call; results are not cached.
            string jsonData = _androidNativeStore.GetProductData(productId);
            return productFromJsonString(jsonData);
        }

        List<Product> GetProductsFromIds(string productIds)
        {
            return SplitIds (productIds)
                .Select (GetProductById)
                .ToList ();
        }

        string[] SplitIds(string productsIdsString){
            // Avoids Split producing a single empty id from an empty string.
            string[] result = new string[0];
            if(!string.IsNullOrEmpty(productsIdsString)){
                result = productsIdsString.Split('|');
            }
            return result;
        }
    }
}
