/*
 * Binds the native iOS purchasing functions through P/Invoke and exposes them only through
 * explicit INativeAppleStore implementations, each forwarding its arguments unchanged to one
 * extern function. AppleStore depends on the interface, so it can be given another implementation
 * instead of this one.
 */
using System.Runtime.InteropServices;

namespace Alsanor.Services.InAppPurchase.Stores
{
	public class NativeAppleStore : INativeAppleStore {
        /// <summary>
        /// "__Internal" resolves the functions from code statically linked into the app itself, as
        /// Unity requires on iOS.
        /// </summary>
        [DllImport ("__Internal")] public static extern bool canMakePayments();
        [DllImport ("__Internal")] public static extern void addPayment(string productId, int quantity, string appUserName);
        [DllImport ("__Internal")] public static extern void finishTransaction(string transactionId);
        [DllImport ("__Internal")] public static extern void getProducts(string[] productIds, int count);
        /// <summary>
        /// Returns JSON text that AppleStore parses into a Product.
        /// </summary>
        [DllImport ("__Internal")] public static extern string productForId(string productId);
        /// <summary>
        /// Returns JSON with productId, transactionId and receiptInBase64, parsed by AppleStore.
        /// </summary>
        [DllImport ("__Internal")] public static extern string transactionDataForId(string transactionId);
        [DllImport ("__Internal")] public static extern void setGameObjectName(string gameObjectName);
        [DllImport ("__Internal")] public static extern void ios_setVerboseLogging(bool verbose);

        /// <summary>
        /// Explicit implementations are only callable through an INativeAppleStore reference, which
        /// keeps the interface as the entry point.
        /// </summary>
        void INativeAppleStore.AddPayment(string productId, int quantity, string appUserName){
            addPayment(productId, quantity, appUserName);
        }


        void INativeAppleStore.FinishTransaction(string transactionId){
            finishTransaction(transactionId);
        }

        void INativeAppleStore.GetProducts(string[] productIds, int count){
            getProducts(productIds, count);
        }

        string INativeAppleStore.ProductForId(string productId){
            return productForId(productId);
        }

        string INativeAppleStore.TransactionDataForId(string transactionId){
            return transactionDataForId(transactionId);
        }

        void INativeAppleStore.SetGameObjectName(string gameObjectName) {
            setGameObjectName(gameObjectName);
        }

        void INativeAppleStore.SetVerboseLogging(bool verbose){
            ios_setVerboseLogging(verbose);
        }

        bool INativeAppleStore.CanMakePayments() {
            return canMakePayments();
        }




    }

}
