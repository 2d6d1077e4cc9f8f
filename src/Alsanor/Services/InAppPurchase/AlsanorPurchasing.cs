/*
 * Sets up in-app purchasing. Initialize creates a single persistent companion GameObject, builds
 * the platform store from the ConfigurationBuilder and attaches the matching behaviour component
 * that receives native messages. It then wraps a StoreController and the listener in a
 * StoreCallback. The store is initialized with that callback before products are requested,
 * because store replies such as setup failures go through the callback.
 */
using Alsanor.Services.InAppPurchase.Configuration;
using Alsanor.Services.InAppPurchase.Controller;
using Alsanor.Services.InAppPurchase.Stores;
using Alsanor.ThreadSafe;
using Alsanor.ThreadSafe.Async;
using UnityEngine;

namespace Alsanor.Services.InAppPurchase
{
    public static class AlsanorPurchasing
	{
        public const string CompanionGameObjectName = "PaymentGameObject";

        private static GameObject _companionGameObject;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder cb){
            Unity3D.Init();

            // Created only once and reused by later calls; its name is what the stores pass to the
            // native layer.
            if(_companionGameObject == null){
                _companionGameObject = new GameObject(CompanionGameObjectName);
                GameObject.DontDestroyOnLoad(_companionGameObject);
            }

            IUnityStore unstore = cb.InstantiateStore();

            // add behaviour for events coming from the native layer (java/ObjC++)
            if(unstore is AppleStore){ GetOrCreateStoreBehaviour<AppleStoreBehaviour>().store = (AppleStore)unstore;}
            else if(unstore is GooglePlayStore){ GetOrCreateStoreBehaviour<GooglePlayStoreBehaviour>().store = (GooglePlayStore)unstore; }

            var callback = new StoreCallback(new StoreController(unstore), listener);
            unstore.Initialize(callback);
            unstore.RetrieveProducts(cb.products.ToArray());
        }

        static T GetOrCreateStoreBehaviour<T>() where T : Component{
            T behaviour = null;
            // Reuses the first existing component so repeated Initialize calls don't stack
            // duplicates; the caller then points it at the newest store.
            if(_companionGameObject.GetComponents<T>().Length == 0){
                behaviour = _companionGameObject.AddComponent<T>();
            }else{
                behaviour = _companionGameObject.GetComponents<T>()[0];
            }
            return behaviour;
        }
	}
}
