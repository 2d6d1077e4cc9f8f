/*
 * Forwards purchase requests, purchase confirmations and refreshes to the store it was created
 * with. Both InitiatePurchase overloads end in a Purchase call by product id with a null second
 * argument.
 */
using System.Collections.Generic;
using Alsanor.Services.InAppPurchase.Stores;

namespace Alsanor.Services.InAppPurchase.Controller
{
    /// <summary>
    /// Default implementation of the IStoreController interface.
    /// </summary>
    internal class StoreController : IStoreController
	{
        private IUnityStore _store;

        public StoreController(IUnityStore store)
        {
            _store = store;
        }
        
        public List<Product> Products { get; set; }

		public void InitiatePurchase(Product product)
        {
            InitiatePurchase(product.productId);
        }

		public void InitiatePurchase(string productId)
		{
            this._store.Purchase(productId, null);
        }

        /// <summary>
        /// Confirming a purchase finishes the store transaction for that product's id.
        /// </summary>
        public void ConfirmPendingPurchase(Product product)
        {
            _store.FinishTransaction(product.productId);
        }

        public void ReinitializeProductsAndTransactions()
        {
            _store.RefreshProductsAndTransactions();
        }
    }
}
