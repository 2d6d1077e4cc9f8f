/*
 * Bridges to Java over JNI: each method either calls a static method on the UnityBridge class or
 * sets a static flag on IabHelper, keeping no state on the C# side beyond the two class handles.
 */
using UnityEngine;

namespace Alsanor.Services.InAppPurchase.Stores
{
    /// <summary>
    /// Android native store.
    /// </summary>
    public class AndroidNativeStore: IAndroidNativeStore
    {
		/// <summary>
		/// Both handles are created when the instance is built and kept for its lifetime.
		/// </summary>
		readonly AndroidJavaClass androidNative = new AndroidJavaClass("com.alsanor.androidstore.UnityBridge");
        readonly AndroidJavaClass iabHelper = new AndroidJavaClass("com.alsanor.androidstore.utils.IabHelper");

        public void ConsumePurchase(string productId){
            androidNative.CallStatic("ConsumePurchase", productId);
        }

        public void MakePurchase(string productId){
            androidNative.CallStatic("MakePurchase", productId);
        }

        public void Initialize(string[] productIds, string companionGameObjectName, string publicKey) {
            androidNative.CallStatic("Initialize", productIds, companionGameObjectName, publicKey);
        }

        public GooglePlayStore.QueryState GetProductQueryState() {
            // The Java int is cast straight to QueryState, so values outside -1 to 4 yield an
            // unnamed enum value.
            return (GooglePlayStore.QueryState)androidNative.CallStatic<int>("GetProductQueryState");
        }

        public string GetProductData(string productId){
            return androidNative.CallStatic<string>("GetProductData", productId);
        }

        public void SetForceInfoLog(bool status){
            iabHelper.SetStatic<bool>("ForceInfoLog", status);
        }

        public void RefreshProductsAndTransactions(){
            // Refreshing maps to the Java Restart method.
            androidNative.CallStatic("Restart");
        }

        public void SetRelayLoggingToUnity(bool status)
        {
            iabHelper.SetStatic<bool>("RelayLogMessagesToUnity", status);
        }
    }
}
