using UnityEngine;

namespace Alsanor.Services.InAppPurchase.Stores
{
    /// <summary>
    /// Callback MEssages from native google play implementation.
    /// </summary>
    public class GooglePlayStoreBehaviour : MonoBehaviour
    {
		public GooglePlayStore store;
            
        #region IAP Callbacks
        /// <summary>
        /// This method is called from native code
        /// </summary>
        /// <param name="purchaseJsonString">Purchase json string.</param>
        public void paymentSucceeded(string purchaseJsonString)
        {
			store.PaymentSucceeded(purchaseJsonString);
        }

        /// <summary>
        /// This method is called from native code.
        /// </summary>
        /// <param name="sku">Sku.</param>
        public void setupFailed(string sku)
        {
        }

        /// <summary>
        /// This method is called from native code.
        /// </summary>
        /// <param name="sku">Sku.</param>
        public void transactionSucceeded(string sku)
        {
			store.TransactionSucceeded(sku);
        }

        /// <summary>
        /// This method is called from native code.
        /// </summary>
        /// <param name="msg">transaction error as json.</param>
        public void transactionFailed(string msg)
        {
			store.TransactionFailed(msg);
        }

        /// <summary>
        /// This method is called from native code.
        /// </summary>
        public void cancelTransaction(string msg)
        {
			store.TransactionCancelled(msg);
        }

        /// <summary>
        /// This method is called from native code.
        /// </summary>
		public void logNativeMessage(string message)
        {
			store.LogNativeMessage(LogType.Error, message);
        }
        #endregion IAP Callbacks
       
    }
}
