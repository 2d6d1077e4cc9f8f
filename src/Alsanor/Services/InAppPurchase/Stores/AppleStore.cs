/*
 * Implements a store over an INativeAppleStore. Requests go down to native code, and results come
 * back as strings through AppleStoreBehaviour, which calls ProductsLoaded and the Transaction
 * methods here. These parse JSON or '|'-separated text and report to the IStoreCallback. A
 * successful transaction stays in pendingTransactions, keyed by product id, until
 * FinishTransaction finishes it natively; while it is there, a new purchase of that product is
 * refused. EnableVeboseLogging must run before Initialize, and Initialize before RetrieveProducts,
 * since RetrieveProducts can report failure through the stored callback.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.Services.InAppPurchase.Configuration;
using Alsanor.Foundation.Json;
using Alsanor.ThreadSafe.Async;
using System;
using System.Reflection;
using UnityEngine;
using System.Globalization;

namespace Alsanor.Services.InAppPurchase.Stores
{
	public class AppleStore : IUnityStore, IAppleStoreConfiguration
    {
        private IStoreCallback _storeCallback;
        /// <summary>
        /// Keyed by product id, so there is at most one pending transaction per product; a second
        /// success for the same product replaces the first entry.
        /// </summary>
        private Dictionary<string, Transaction> pendingTransactions = new Dictionary<string, Transaction>();
        private INativeAppleStore _nativeAppleStore;
        /// <summary>
        /// Remembered by RetrieveProducts so RefreshProductsAndTransactions can ask for the same
        /// list again.
        /// </summary>
        private string[] _products;
        private string _applicationUserName;
        private bool _verboseLogging = false;

        /// <summary>
        /// Compared with the text after '|' in TransactionFailed's argument.
        /// </summary>
        const string TRANSACTION_ERROR_NOT_AVAILABLE = "1";
        const string TRANSACTION_ERROR_NOT_ALLOWED = "2";

        /// <summary>
        /// Sets an optional and apple anonymized account name 
        /// that coresponds to a user's account on the developers system.
        ///
        /// See <a href="https://developer.apple.com/documentation/storekit/skmutablepayment/1506116-applicationusername?language=objc">
        /// apple developer documentation - applicationUserName</a> for more details.
        /// </summary>
        /// <returns>this.</returns>
        /// <param name="value">The application user name.</param>
        public IAppleStoreConfiguration SetApplicationUserName(string value)
        {
            // Sent with every AddPayment call; stays null if never set.
            _applicationUserName = value;
            return this;
        }

        /// <summary>
        /// Enables the veboseLogging of IndappPurchasing Module messages to the unity log
        /// </summary>
        /// <returns>this.</returns>
        public IAppleStoreConfiguration  EnableVeboseLogging()
        {
            _verboseLogging = true;
            return this;
        }

        public AppleStore(INativeAppleStore nativeAppleStore = null)
        {
            // Defaults to the P/Invoke-backed NativeAppleStore; another INativeAppleStore can be
            // passed in instead.
            _nativeAppleStore = nativeAppleStore ?? new NativeAppleStore() ;
        }

        public void Initialize(IStoreCallback callback)
        {
            _storeCallback = callback;
            // Tells the native side which GameObject receives its messages; it must match the
            // object AlsanorPurchasing creates, which carries AppleStoreBehaviour.
            _nativeAppleStore.SetGameObjectName(AlsanorPurchasing.CompanionGameObjectName);

            // Verbose logging is only switched on here, so EnableVeboseLogging after Initialize
            // has no effect until Initialize runs again.
            if (_verboseLogging)
            {
                _nativeAppleStore.SetVerboseLogging(true);
            }
        }

        public void RefreshProductsAndTransactions()
        {
            // Relies on an earlier RetrieveProducts call having stored the list.
            RetrieveProducts(_products);
        }

        public void FinishTransaction(string productId)
        {
            if (pendingTransactions.ContainsKey(productId))
            {
                // The native transaction is finished by its transaction id, then the callback is
                // told, and only then is the entry dropped.
                _nativeAppleStore.FinishTransaction(pendingTransactions[productId].transactionId);
                _storeCallback.OnTransactionConsumed(productId);
                pendingTransactions.Remove(productId);
            }
            else
            {
                // An id with no pending entry is reported as an UnknownTransaction failure instead
                // of throwing.
                _storeCallback.OnPurchaseFailed(new PurchaseFailureDescription
                    {reason = PurchaseFailureReason.UnknownTransaction, productId = productId,
                        message = "trying to consume a transaction that is not pending"});
            }
        }

        public void Purchase(string productId, string developerPayload)
        {
            if (pendingTransactions.ContainsKey(productId))
            {
                _storeCallback.OnPurchaseFailed(new PurchaseFailureDescription(){
                    reason = PurchaseFailureReason.ExistingPurchasePending, productId = productId,
                    message = "trying to purchase a transaction that is already pending"});
            }
            else{
                // Quantity is always 1; the outcome arrives later through the Transaction methods.
                _nativeAppleStore.AddPayment(productId, 1, _applicationUserName);
            }
        }

        public void RetrieveProducts(string[] products)
        {
            // Stored before the payment check, so a refresh retries the same list even after a
            // failure.
            this._products = products;
            if (!_nativeAppleStore.CanMakePayments())
            {
                _storeCallback.OnSetupFailed(InitializationFailureReason.PurchasingUnavailable);
                return;
            }
            // Results arrive later through ProductsLoaded, not as a return value.
            _nativeAppleStore.GetProducts(products, products.Length);
        }

        public void ProductsLoaded(string productIds)
        {
            // productIds is '|'-separated: "gold|gems" gives two products, each fetched from
            // native data. Null or empty input yields none, and setup fails with
            // NoProductsAvailable.
            var products = GetProductsFromIds(productIds);
            if (products.Count > 0)
            {
                _storeCallback.OnProductsRetrieved(products);
            }
            else
            {
                _storeCallback.OnSetupFailed(InitializationFailureReason.NoProductsAvailable);
            }
        }

        public void TransactionSucceeded(string transactionId)
        {
            Transaction transaction = jsonToTransaction(_nativeAppleStore.TransactionDataForId(transactionId));
            // Recorded as pending before the callback runs, so a FinishTransaction reached from
            // inside that callback finds the entry.
            pendingTransactions[transaction.productId] = transaction;

            _storeCallback.OnPurchaseSucceeded(transaction);
        }

        public void TransactionDeferred(string productId)
        {
            _storeCallback.OnPurchaseDeferred(productId);
        }

        public void TransactionCancelled(string productId)
        {
            _storeCallback.OnPurchaseFailed(new PurchaseFailureDescription {
				productId = productId,
				message = "Transaction cancelled",
					reason = PurchaseFailureReason.UserCancelled
                                            });
        }

        public void TransactionFailed(string productIdAndErrorCode)
        {
            string reason;
            // Expected form is "productId|code": "gems|2" gives PaymentDeclined, and "gems|7"
            // gives Unknown with the message "Unknown reason (gems|7)". Text with no '|' throws
            // IndexOutOfRangeException at the index 1 access.
            string[] productIdAndErrorCodeArray = productIdAndErrorCode.Split('|');
            string productId = productIdAndErrorCodeArray[0];
            PurchaseFailureReason failureReason;
            if (productIdAndErrorCodeArray[1] == TRANSACTION_ERROR_NOT_AVAILABLE)
            {
                failureReason = PurchaseFailureReason.ProductUnavailable;
                reason = "Product not available";
            }
            else if (productIdAndErrorCodeArray[1] == TRANSACTION_ERROR_NOT_ALLOWED)
            {
                failureReason = PurchaseFailureReason.PaymentDeclined;
                reason = "Payment not allowed";
            }
            else
            {
                failureReason = PurchaseFailureReason.Unknown;
                reason = "Unknown reason (" + productIdAndErrorCode + ")" ;
            }
            _storeCallback.OnPurchaseFailed(new PurchaseFailureDescription {
				productId = productId,
				message = reason,
				reason = failureReason
			});
        }

        public void LogNativeMessage(LogType type, string message)
        {
            _storeCallback.OnLogNativeMessage(type, message);
        }

        Transaction jsonToTransaction(string transactionJson)
        {
            var dict = JSON.Deserialize(transactionJson);
            var result = new Transaction{
                    productId = dict.GetString("productId"),
                    transactionId = dict.GetString("transactionId"),
                    receiptInBase64 = dict.GetString("receiptInBase64"),
                    storeId = StoreId.AppleStore
                };

            // Price details come from a separate native product lookup and only feed trackingData.
            var product = jsonToProduct(_nativeAppleStore.ProductForId(result.productId));
            if(product != null){
                //prices and other info for data/analytics
                CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");
                // An en-US culture with an empty group separator formats the price the same way on
                // any device locale, with a '.' decimal point and no thousands separator; 1234.5
                // becomes "1234.5".
                culture.NumberFormat.NumberGroupSeparator = "";
                result.trackingData["price"] =  product.priceAmount.ToString(culture);
                result.trackingData["currency"] = product.currencyCode;
                result.trackingData["price_currency_code"] =  product.currencyCode;
                // Micros are derived from the float price and truncated by the long cast; 2.5
                // gives "2500000".
                result.trackingData["price_amount_micros"] = ((long)(product.priceAmount * 1000000)).ToString();
            }

            return result;
        }

        Product jsonToProduct(string productJson)
        {
            var dict = JSON.Deserialize(productJson);
            return new Product
                {
                    productId = dict.GetString("productId"),
                    title = dict.GetString("title"),
                    description = dict.GetString("description"),
                    priceAmount = dict.GetFloat("priceAmount"),
                    priceText = dict.GetString("priceText"),
                    currencyCode = dict.GetString("currencyCode")
                };
        }

        List<Product> GetProductsFromIds(string productIds)
        {
            // Each id costs one native ProductForId call, parsed by jsonToProduct.
            return SplitIds(productIds).
                Select(productId => { return jsonToProduct(_nativeAppleStore.ProductForId(productId)); }).ToList();
        }

        string[] SplitIds(string productsIdsString){
            // Guards against Split turning an empty string into one empty id.
            string[] result = new string[0];
            if(!string.IsNullOrEmpty(productsIdsString)){
                result = productsIdsString.Split('|');
            }
            return result;
        }
    }
}
