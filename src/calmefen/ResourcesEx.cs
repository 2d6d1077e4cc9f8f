/*
 * Resource loading with hot update: a copy downloaded into the cache folder (HotUpdateDataCache)
 * wins over the one shipped in Resources, so updated configs and texts take effect without a new
 * build. The path is the Resources path without extension ("Configuration/worlds"). A local copy
 * is used only where it can stand for the requested type (data files as TextAsset); everything
 * else comes from UnityEngine.Resources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace calmefen
{
    public static class ResourcesEx
    {
        public static UnityEngine.Object LoadResourcesOrLocal(string path)
        {
            return LoadResourcesOrLocal(path, typeof(UnityEngine.Object));
        }

        public static UnityEngine.Object LoadResourcesOrLocal(string path, Type type)
        {
            UnityEngine.Object local = HotUpdateDataCache.LoadLocal(path, path, type);
            if (local != null)
            {
                return local;
            }
            return Resources.Load(path, type);
        }

        public static T LoadResourcesOrLocal<T>(string path) where T : UnityEngine.Object
        {
            return LoadResourcesOrLocal(path, typeof(T)) as T;
        }

        public static UnityEngine.Object loadResourcesOrLocal(string path)
        {
            return LoadResourcesOrLocal(path);
        }

        /// <summary>
        /// The other order: the shipped Resources copy first, the local copy only when Resources has
        /// none. Used for the language tables, which are read before the hot-update check.
        /// </summary>
        public static UnityEngine.Object LoadResourcesFirst(string path)
        {
            UnityEngine.Object shipped = Resources.Load(path);
            if (shipped != null)
            {
                return shipped;
            }
            return HotUpdateDataCache.LoadLocal(path, path, typeof(UnityEngine.Object));
        }

        /// <summary>
        /// Everything of type T in the Resources folder `path`, with local copies replacing the
        /// shipped asset of the same name and local-only files added at the end.
        /// </summary>
        public static T[] LoadAllResourcesOrLocal<T>(string path) where T : UnityEngine.Object
        {
            var result = new List<T>(Resources.LoadAll<T>(path));
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                return result.ToArray();
            }
            foreach (string file in HotUpdateDataCache.FindLocalFiles(path))
            {
                if (!HotUpdateDataCache.IsTextFile(file))
                {
                    continue;
                }
                T local = HotUpdateDataCache.ReadTextAsset(file) as T;
                int index = result.FindIndex(asset => asset != null && asset.name == local.name);
                if (index >= 0)
                {
                    result[index] = local;
                }
                else
                {
                    result.Add(local);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Releases what was loaded under `path` (see HotUpdateDataCache.UnloadAssetBundle).
        /// </summary>
        public static void UnloadAssetBundleResources(string path, bool unloadAllLoadedObjects)
        {
            HotUpdateDataCache.UnloadAssetBundle(path, unloadAllLoadedObjects);
        }
    }
}
