/*
 * Helpers for making views from prefabs. A prefab id is a Resources path ("Prefabs/UI/NGUI/
 * StartScreen"); the prefab carries its view (or, for a screen, the ManagedView container of its
 * portrait screen).
 */
using System;
using Alsanor.Strange.Mediators;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TorreDor
{
    public static class ViewUtilitites
    {
        public static IUIRootView[] GetUIRootViews()
        {
            return Object.FindObjectsOfType<UIRootViewBase>();
        }

        /// <summary>
        /// The root of the given UI system in the scene, or null.
        /// </summary>
        public static IUIRootView GetUIRootView(UIScreenTypeId type)
        {
            foreach (IUIRootView root in GetUIRootViews())
            {
                if (root.rootType == type)
                {
                    return root;
                }
            }
            return null;
        }

        /// <summary>
        /// Makes the prefab's view as a child of parent. The view's viewId is the prefab id. Null
        /// when the prefab has no view.
        /// </summary>
        public static IMediatableView CreateSubView(string prefabId, GameObject parent)
        {
            GameObject prefab = LoadViewPrefab(prefabId);
            GameObject instance = Object.Instantiate(prefab, parent.transform, false);
            instance.name = prefab.name;
            return TakeView(instance, prefabId);
        }

        /// <summary>
        /// The view of a newly made prefab instance, with its viewId set; an instance without a view
        /// is destroyed and null returned.
        /// </summary>
        public static IMediatableView TakeView(GameObject instance, string prefabId)
        {
            var view = instance.GetComponent(typeof(IMediatableView)) as IMediatableView;
            if (view == null)
            {
                Log.Warning("UI : PREFAB " + prefabId + " HAS NO VIEW");
                Object.Destroy(instance);
                return null;
            }
            view.viewId = prefabId;
            return view;
        }

        /// <summary>
        /// The prefab for prefabId. Throws when nothing can be loaded under the id.
        /// </summary>
        public static GameObject LoadViewPrefab(string prefabId)
        {
            var prefab = calmefen.ResourcesEx.LoadResourcesOrLocal(prefabId, typeof(GameObject)) as GameObject;
            if (prefab == null)
            {
                throw new ArgumentException("No prefab " + prefabId);
            }
            return prefab;
        }

        /// <summary>
        /// Makes the prefab at path as a child of parent.
        /// </summary>
        public static GameObject CreateChildObjectFromPrefab(string path, GameObject parent)
        {
            var prefab = calmefen.ResourcesEx.LoadResourcesOrLocal(path, typeof(GameObject)) as GameObject;
            if (prefab == null)
            {
                throw new ArgumentException("No prefab " + path);
            }
            GameObject instance = Object.Instantiate(prefab, parent.transform, false);
            instance.name = prefab.name;
            return instance;
        }

        public static void SetLayerRecursively(GameObject go, int layer)
        {
            go.layer = layer;
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                SetLayerRecursively(t.GetChild(i).gameObject, layer);
            }
        }
    }
}
