/*
 * What IStore.Setup needs: the ids of the products to load and the store's licence public key
 * (Google Play).
 */
namespace Alsanor.InAppPurchase
{
    public class StoreInitData
    {
        public string[] productIds;
        public string publicKey;
    }
}
