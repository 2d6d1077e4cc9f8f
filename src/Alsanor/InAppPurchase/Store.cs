/*
 * The IStore the game uses, on top of AlsanorPurchasing. Setup picks the store of the platform
 * (Google Play on Android, the App Store on iPhone, otherwise the stub store listing the product
 * ids with no price) and loads the products. A purchase the store reports is handed to
 * ShouldFinishTransactionEvent; only when its promise answers true is the transaction finished
 * (and TransactionSucceededEvent raised once the store has consumed it); false or a failed
 * promise reports ValidationError and leaves the transaction pending in the store.
 */
using System.Collections.Generic;
using System.Linq;
using Promises;
using UnityEngine;
using Alsanor.Services.InAppPurchase;
using Alsanor.Services.InAppPurchase.Configuration;

namespace Alsanor.InAppPurchase
{
    public class Store : IStore, IStoreListener, IDeprecatedStoreListener
    {
        /// <summary>
        /// Shared by every GetStore call, so all callers configure and receive events from the same
        /// object.
        /// </summary>
        private static Store _instance;

        private bool _verboseLogging;
        private IStoreController _controller;
        private int _expectedProductCount;
        private string _lastPurchaseId;

        /// <summary>
        /// Each handler property below is set-only and replaces any earlier handler rather than
        /// adding to it, so only the last assigned handler is called. An unset handler means that
        /// event is dropped.
        /// </summary>
        private ProductsLoadedEventHandler _productsLoaded;
        private ShouldFinishTransactionEventEventHandler _shouldFinishTransaction;
        private TransactionSucceededEventHandler _transactionSucceeded;
        private TransactionDeferredEventHandler _transactionDeferred;
        private TransactionCancelledEventHandler _transactionCancelled;
        private TransactionFailedEventHandler _transactionFailed;
        private LogNativeMessageEventHandler _logNativeMessage;

        /// <summary>
        /// The one store of the app; verboseLogging turns on the native store's detailed log.
        /// </summary>
        public static IStore GetStore(bool verboseLogging)
        {
            if (_instance == null)
            {
                _instance = new Store();
            }
            // Overwritten on every call and read only in Setup, so a changed flag takes effect at
            // the next Setup.
            _instance._verboseLogging = verboseLogging;
            return _instance;
        }

        private Store()
        {
            // Until OnInitialized or OnInitializedFailed runs, callers see an empty product list
            // and the state None.
            products = new Product[0];
            queryState = ProductQueryState.None;
        }

        public ProductsLoadedEventHandler ProductsLoadedEvent { set { _productsLoaded = value; } }
        public ShouldFinishTransactionEventEventHandler ShouldFinishTransactionEvent { set { _shouldFinishTransaction = value; } }
        public TransactionSucceededEventHandler TransactionSucceededEvent { set { _transactionSucceeded = value; } }
        public TransactionDeferredEventHandler TransactionDeferredEvent { set { _transactionDeferred = value; } }
        public TransactionCancelledEventHandler TransactionCancelledEvent { set { _transactionCancelled = value; } }
        public TransactionFailedEventHandler TransactionFailedEvent { set { _transactionFailed = value; } }
        public LogNativeMessageEventHandler LogNativeMessageEvent { set { _logNativeMessage = value; } }

        public Product[] products { get; private set; }

        public ProductQueryState queryState { get; private set; }

        public void Setup(StoreInitData data)
        {
            // Kept to grade the result in OnInitialized; a null productIds array throws
            // NullReferenceException here before anything starts. Every id is then registered as a
            // consumable product.
            _expectedProductCount = data.productIds.Length;
            queryState = ProductQueryState.InProgress;

            var builder = new ConfigurationBuilder().AddConsumableProducts(data.productIds);
            if (Application.platform == RuntimePlatform.Android)
            {
                var configuration = builder.Configure<IGooglePlayConfiguration>().SetPublicKey(data.publicKey);
                if (_verboseLogging)
                {
                    configuration.EnableVeboseLogging();
                }
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                var configuration = builder.Configure<IAppleStoreConfiguration>();
                if (_verboseLogging)
                {
                    configuration.EnableVeboseLogging();
                }
            }
            else
            {
                // Each stub product uses its id as its title and has empty price text, so builds
                // for other platforms can still list the products.
                builder.Configure<IStubStoreConfiguration>().SetProducts(
                    data.productIds.Select(id => new Product {productId = id, title = id, priceText = ""}).ToList());
            }
            // Passes this object as the listener, so the outcome comes back through OnInitialized
            // or OnInitializedFailed.
            AlsanorPurchasing.Initialize(this, builder);
        }

        public void Purchase(string productId)
        {
            // Recorded before the controller check, so OnPurchaseFailed can name the product when
            // the store's failure report carries none.
            _lastPurchaseId = productId;
            if (_controller == null)
            {
                // Before setup has succeeded there is no controller, and the failure is reported
                // through TransactionFailedEvent instead of throwing.
                Failed(productId, TransactionErrorCode.ProductNotAvailable, "Store is not set up");
                return;
            }
            _controller.InitiatePurchase(productId);
        }

        public void OnInitialized(IStoreController controller)
        {
            _controller = controller;
            products = (controller.Products ?? new List<Product>()).ToArray();
            // Graded against the ids given to Setup. With 5 ids, 0 loaded products gives Failed, 3
            // gives LessThanExpected, and 5 or more gives Success.
            queryState = products.Length == 0 ? ProductQueryState.Failed
                : products.Length < _expectedProductCount ? ProductQueryState.LessThanExpected
                : ProductQueryState.Success;
            if (_productsLoaded != null)
            {
                _productsLoaded(products, queryState);
            }
        }

        public void OnInitializedFailed(InitializationFailureReason error)
        {
            products = new Product[0];
            // Only an unavailable purchasing service maps to PaymentIsDisabled; every other reason
            // is Failed, and the product list is reset to empty.
            queryState = error == InitializationFailureReason.PurchasingUnavailable ? ProductQueryState.PaymentIsDisabled : ProductQueryState.Failed;
            if (_productsLoaded != null)
            {
                _productsLoaded(products, queryState);
            }
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // With no handler registered, the purchase is finished at once without any check by
            // the game.
            if (_shouldFinishTransaction == null)
            {
                return PurchaseProcessingResult.Complete;
            }

            var productId = e.transaction.productId;
            // When the store reports no product, one is built from the transaction's id so it can
            // still be confirmed.
            var product = e.purchasedProduct ?? new Product {productId = productId};
            // The handler's answer arrives later, so the product and id are captured here for the
            // callbacks queued through QueueOnMainThread.
            _shouldFinishTransaction(e.transaction).QueueOnMainThread(
                finish =>
                {
                    if (finish)
                    {
                        _controller.ConfirmPendingPurchase(product);
                    }
                    else
                    {
                        Failed(productId, TransactionErrorCode.ValidationError, "Transaction was not validated");
                    }
                },
                error => Failed(productId, TransactionErrorCode.ValidationError, error.Message));
            // Pending tells the store the transaction stays open until ConfirmPendingPurchase is
            // called in the callback above.
            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(PurchaseFailedEventArgs e)
        {
            // When the report carries no product, this falls back to the id given to the most
            // recent Purchase call.
            var productId = e.purchasedProduct != null ? e.purchasedProduct.productId : _lastPurchaseId;
            // A user cancel goes to TransactionCancelledEvent. Every other reason goes to
            // TransactionFailedEvent with a matching code, and reasons not listed become Unknown.
            switch (e.reason)
            {
                case PurchaseFailureReason.UserCancelled:
                    if (_transactionCancelled != null)
                    {
                        _transactionCancelled(productId, e.message);
                    }
                    break;
                case PurchaseFailureReason.PurchasingUnavailable:
                    Failed(productId, TransactionErrorCode.PaymentNotAllowed, e.message);
                    break;
                case PurchaseFailureReason.ProductUnavailable:
                    Failed(productId, TransactionErrorCode.ProductNotAvailable, e.message);
                    break;
                // Both signature and server-side validation failures are reported as
                // ValidationError, the same code a rejected ShouldFinishTransaction answer gives.
                case PurchaseFailureReason.SignatureInvalid:
                case PurchaseFailureReason.ServerSideValidationFailedTryAgainLater:
                    Failed(productId, TransactionErrorCode.ValidationError, e.message);
                    break;
                default:
                    Failed(productId, TransactionErrorCode.Unknown, e.message);
                    break;
            }
        }

        public void OnLogNativeMessage(LogType type, string message)
        {
            if (_logNativeMessage != null)
            {
                _logNativeMessage(type, message);
            }
        }

        public void OnPurchaseDeferred(string productId)
        {
            if (_transactionDeferred != null)
            {
                _transactionDeferred(productId);
            }
        }

        public void OnTransactionSucceeded(string productId)
        {
            if (_transactionSucceeded != null)
            {
                _transactionSucceeded(productId);
            }
        }

        /// <summary>
        /// Shared by Purchase, ProcessPurchase and OnPurchaseFailed, so every failure reaches the
        /// one failed-handler, and nothing happens when none is set.
        /// </summary>
        private void Failed(string productId, TransactionErrorCode code, string message)
        {
            if (_transactionFailed != null)
            {
                _transactionFailed(productId, code, message);
            }
        }
    }
}
