/*
 * Base of the roots of a UI system (NGUIRootView). The UI flow makes its screens under the root of
 * the screen's system through CreateSubView, and keeps each one in attachedPrefabs under its
 * prefab id. Views already placed under the root in the scene are found on Awake and kept under
 * their viewId, or their object's name when they have none. A subclass says which system it is
 * (rootType) and how an instance of a prefab is added under it (CreateGameObject).
 */
using System.Collections.Generic;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
    public class UIRootViewBase : MonoBehaviour, IUIRootView
    {
        private readonly IDictionary<string, IMediatableView> _attachedPrefabs = new Dictionary<string, IMediatableView>();

        public UIScreenTypeId rootType { get; protected set; }

        public IDictionary<string, IMediatableView> attachedPrefabs
        {
            get { return _attachedPrefabs; }
        }

        protected virtual void Awake()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject child = transform.GetChild(i).gameObject;
                var view = child.GetComponent(typeof(IMediatableView)) as IMediatableView;
                if (view == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(view.viewId))
                {
                    view.viewId = child.name;
                }
                _attachedPrefabs[view.viewId] = view;
            }
        }

        /// <summary>
        /// Makes the prefab's view under this root and keeps it under the prefab id; null when the
        /// prefab has no view. A view made before under the id (a screen the flow makes anew) is
        /// removed first, so its mediators go with it.
        /// </summary>
        public IMediatableView CreateSubView(string prefabId)
        {
            IMediatableView old;
            if (_attachedPrefabs.TryGetValue(prefabId, out old))
            {
                old.Remove();
            }
            GameObject prefab = ViewUtilitites.LoadViewPrefab(prefabId);
            IMediatableView view = ViewUtilitites.TakeView(CreateGameObject(prefab), prefabId);
            if (view != null)
            {
                _attachedPrefabs[prefabId] = view;
            }
            return view;
        }

        protected virtual GameObject CreateGameObject(GameObject prefab)
        {
            GameObject instance = Instantiate(prefab, transform, false);
            instance.name = prefab.name;
            return instance;
        }
    }
}
