/*
 * UI-side asset lifetime: SetAutoUnloadAssetBundle ties a loaded bundle to a UI component, so the
 * bundle is unloaded when the component's object is destroyed.
 */
using UnityEngine;

namespace calmefen
{
    public static class UIManager
    {
        /// <summary>
        /// Registering the same path twice on one object adds no second unload.
        /// </summary>
        public static void SetAutoUnloadAssetBundle(Component target, string pathAssetBundle, bool unloadAllLoadedObjects)
        {
            foreach (AutoUnloadAssetBundle existing in target.gameObject.GetComponents<AutoUnloadAssetBundle>())
            {
                if (existing.pathAssetBundle == pathAssetBundle)
                {
                    existing.unloadAllLoadedObjects = unloadAllLoadedObjects;
                    return;
                }
            }
            var unloader = target.gameObject.AddComponent<AutoUnloadAssetBundle>();
            unloader.pathAssetBundle = pathAssetBundle;
            unloader.unloadAllLoadedObjects = unloadAllLoadedObjects;
        }

        class AutoUnloadAssetBundle : MonoBehaviour
        {
            public string pathAssetBundle;
            public bool unloadAllLoadedObjects;

            void OnDestroy()
            {
                HotUpdateDataCache.UnloadAssetBundle(pathAssetBundle, unloadAllLoadedObjects);
            }
        }
    }
}
