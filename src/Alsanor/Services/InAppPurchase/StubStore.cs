/*
 * An in-memory store for use without a platform store. It serves the product list set through
 * SetProducts, accepts purchases of listed ids and keeps pending transactions by product id until
 * FinishTransaction. Each operation is wrapped in an Async<Unit> and handed to
 * AsyncExtensions.StartOnMainThread rather than run in the calling method, and each lambda returns
 * Unit.Default as its result.
 */
using System.Collections.Generic;
using Alsanor.Lambda.Control.Concurrent;
using Alsanor.Lambda.Data;
using Alsanor.Services.InAppPurchase.Configuration;
using Alsanor.Services.InAppPurchase.Controller;
using Alsanor.Services.InAppPurchase.Stores;
using Alsanor.ThreadSafe.Async;

namespace Alsanor.Services.InAppPurchase
{
    internal class StubStore : IUnityStore, IStubStoreConfiguration
    {
        private IStoreCallback _callback;
        /// <summary>
        /// Null until SetProducts is called; before that, Purchase's Find would throw and product
        /// retrieval would report null.
        /// </summary>
        private List<Product> _products;

        public IStubStoreConfiguration SetProducts(List<Product> products)
        {
            _products = products;
            return this;
        }

        public void FinishTransaction(string productId)
        {
            AsyncExtensions.StartOnMainThread(new Async<Unit>(() =>
                {
                    // An id with no pending entry is ignored silently, with no failure callback.
                    if (pendingTransactions.ContainsKey(productId))
                    {
                        pendingTransactions.Remove(productId);
                        _callback.OnTransactionConsumed(productId);
                    }
                    return Unit.Default;
                }
            ));
        }

        public StubStore()
        {
        }

        public void Initialize(IStoreCallback callback)
        {
            _callback = callback;
        }

        public void Purchase(string productId, string developerPayload)
        {
            AsyncExtensions.StartOnMainThread(new Async<Unit>(() =>
                {
                    // Only ids in the configured list can be bought; others fail with
                    // ProductUnavailable.
                    if (_products.Find(p => p.productId == productId) == null)
                    {
                        _callback.OnPurchaseFailed(new PurchaseFailureDescription
                        {
                            message = "Product not available",
                            productId = productId,
                            reason = PurchaseFailureReason.ProductUnavailable
                        });

                    }
                    else
                    {
                        var newTransaction = new Transaction();
                        newTransaction.productId = productId;
                        newTransaction.storeId = StoreId.UnknownStore;
                        // Every purchase gets a fresh GUID, and with no pending check, a repeat
                        // purchase of the same product replaces the earlier entry.
                        newTransaction.transactionId = System.Guid.NewGuid().ToString();
                        pendingTransactions[newTransaction.productId] = newTransaction;
                        _callback.OnPurchaseSucceeded(newTransaction);
                    }
                    return Unit.Default;
                }
            ));
        }

        public void RefreshProductsAndTransactions()
        {
            AsyncExtensions.StartOnMainThread(new Async<Unit>(() =>
                {
                    // After the product list, every pending transaction is reported again as a new
                    // success.
                    _callback.OnProductsRetrieved(_products);
                    foreach (var transaction in pendingTransactions.Values)
                    {
                        _callback.OnPurchaseSucceeded(transaction);
                    }
                    return Unit.Default;
                }
            ));
        }

        public void RetrieveProducts(string[] products)
        {
            AsyncExtensions.StartOnMainThread(new Async<Unit>(() =>
                {
                    // The requested ids are ignored, and the configured list is always returned.
                    _callback.OnProductsRetrieved(_products);
                    return Unit.Default;
                }
            ));
        }

        private Dictionary<string, Transaction> pendingTransactions = new Dictionary<string, Transaction>();
    }
}
