/*
 * Receives string messages on a MonoBehaviour and passes each one to its GooglePlayStore, which
 * must be assigned to store before any message arrives. The object is kept across scene loads so
 * messages still find it. Log messages arrive as JSON with a level and a text, and the level is
 * turned into a Unity LogType.
 */
using UnityEngine;
using Alsanor.Foundation.Json;

namespace Alsanor.Services.InAppPurchase.Stores
{
    public class GooglePlayStoreBehaviour : MonoBehaviour
    {
        public GooglePlayStore store;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        public void ProductsLoaded(string productsIds)
        {
            store.ProductsLoaded(productsIds);
        }

        public void PaymentSucceeded(string purchaseJson)
        {
            store.PaymentSucceeded(purchaseJson);
        }
        
        public void TransactionSucceeded(string productId)
        {
            store.TransactionSucceeded(productId);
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
            var jsonMessage = JSON.Deserialize(message);
            // A missing level reads as 0, which falls through to LogType.Log.
            var logLevel = jsonMessage.GetInt("level", 0);
            var logMessage = jsonMessage.GetString("message");
            store.LogNativeMessage(AndroidLogLevelToUnityLogType(logLevel), logMessage);
        }

        private LogType AndroidLogLevelToUnityLogType(int androidLogLevel)
        {
            // 7 becomes Assert, 6 becomes Error and 5 becomes Warning; 2, 3, 4 and any other value
            // become Log.
            switch (androidLogLevel)
            {
                case 7:
                    return LogType.Assert;
                case 3:
                    return LogType.Log;
                case 6:
                    return LogType.Error;
                case 4:
                    return LogType.Log;
                case 2:
                    return LogType.Log;
                case 5:
                    return LogType.Warning;
                default:
                    return LogType.Log;
            }
        }
    }
}
