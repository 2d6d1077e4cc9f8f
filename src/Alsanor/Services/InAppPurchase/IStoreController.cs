/*
 * Handle for starting purchases by product or id, confirming a pending purchase, and re-querying
 * products and transactions.
 */
using System.Collections.Generic;

namespace Alsanor.Services.InAppPurchase
{

    public interface IStoreController
    {
        void InitiatePurchase(Product product);

        void InitiatePurchase(string productId);

        void ConfirmPendingPurchase(Product product);

        void ReinitializeProductsAndTransactions();

        List<Product> Products { get; set; }
    }
}
