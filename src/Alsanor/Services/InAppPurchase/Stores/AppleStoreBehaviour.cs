/*
 * Receives native messages by method name on the companion GameObject and forwards each string
 * unchanged to the AppleStore that AlsanorPurchasing assigns to store; a message arriving before
 * that assignment would hit a null store.
 */
using UnityEngine;

namespace Alsanor.Services.InAppPurchase.Stores
{
	public class AppleStoreBehaviour : MonoBehaviour
    {
        public AppleStore store;
		
        void Awake()
        {
            // Keeps the object alive across scene loads so native messages still find it.
            DontDestroyOnLoad(transform.gameObject);
        }

        public void ProductsLoaded(string productsIds)
        {
            store.ProductsLoaded(productsIds);
        }

        public void TransactionSucceeded(string transactionId)
        {
            store.TransactionSucceeded(transactionId);
        }

        public void TransactionDeferred(string productId)
        {
            store.TransactionDeferred(productId);
        }

        public void TransactionCancelled(string productId)
        {
            store.TransactionCancelled(productId);
        }

        public void TransactionFailed(string productIdAndErrorCode)
        {
            store.TransactionFailed(productIdAndErrorCode);
        }

        public void LogNativeMessage(string message)
        {
            // Native log text is always passed on as LogType.Log.
            store.LogNativeMessage(LogType.Log, message);
        }
       
    }
}
