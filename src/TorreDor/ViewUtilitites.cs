/*
 * Helpers for making views from prefabs. A prefab id is a Resources path ("Prefabs/UI/NGUI/
 * StartScreen"); its last part names the view class: the class itself ("HighscoreView"), or its
 * name with "View" added ("Prefabs/Game/Board" is a BoardView), or with a "Screen" ending turned
 * into "View" ("NetScoutScreen" is a NetScoutView), or else the class that implements the
 * I...View interface of that name (the one the mediators are registered for). A screen class (a
 * WireableView) is not put on the prefab itself: the prefab is a ManagedView container whose
 * portrait screen is a prefab with the screen on it, as the orientated mediators expect (a screen
 * that a plain mediator serves goes on the prefab itself).
 *
 * No art ships, so a prefab loads as a blank placeholder. The first time a placeholder is loaded it
 * gets the view component, and the view's object fields get blank placeholder objects in their
 * place (an object for a GameObject field, an object with the component for a component field; the
 * game's own components made so get the same for their fields), and its lists, arrays and strings
 * are empty rather than null, as a prefab made in the editor would have them. A prefab that
 * already has its view (or its screen's container) is used as it is; one that holds another view
 * first (the game screen's container) gets its own beside it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Alsanor.Strange.Mediators;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TorreDor
{
    public static class ViewUtilitites
    {
        private const string SCREEN_SUFFIX = "Screen";
        private const string VIEW_SUFFIX = "View";

        /// <summary>
        /// How many levels of object fields get placeholders: the view's fields, and the fields of
        /// the components made for them.
        /// </summary>
        private const int PLACEHOLDER_DEPTH = 3;

        /// <summary>
        /// Components that prefabs which are not views carry and that the code reads off the
        /// instance, by the prefab's name.
        /// </summary>
        private static readonly Dictionary<string, Type[]> PREFAB_COMPONENTS = new Dictionary<string, Type[]>
        {
            { "TouchCollider", new Type[] { typeof(TouchIndex) } },
        };

        /// <summary>
        /// Fields of these types are plain references to some view, not parts of the prefab.
        /// </summary>
        private static readonly Type[] GENERIC_TYPES =
        {
            typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(MediatableView),
            typeof(WireableView), typeof(OrientatedView), typeof(ManagedView),
        };

        private static readonly Dictionary<string, Type> _viewTypes = new Dictionary<string, Type>();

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
        /// The prefab for prefabId, given its view if it has none yet (see above). Throws when
        /// nothing can be loaded under the id.
        /// </summary>
        public static GameObject LoadViewPrefab(string prefabId)
        {
            var prefab = calmefen.ResourcesEx.LoadResourcesOrLocal(prefabId, typeof(GameObject)) as GameObject;
            if (prefab == null)
            {
                throw new ArgumentException("No prefab " + prefabId);
            }
            Type viewType = FindViewType(prefabId);
            if (viewType == null || prefab.GetComponent(viewType) != null || prefab.GetComponent(typeof(ManagedView)) != null)
            {
                return prefab;
            }
            if (typeof(WireableView).IsAssignableFrom(viewType) && !HasPlainMediator(viewType))
            {
                var screenPrefab = calmefen.ResourcesEx.LoadResourcesOrLocal(prefabId + "/" + viewType.Name, typeof(GameObject)) as GameObject;
                var screen = screenPrefab.GetComponent(viewType) ?? screenPrefab.AddComponent(viewType);
                FillPlaceholders(screen, prefabId + "/" + viewType.Name, 0, new List<Type>());
                var container = prefab.AddComponent<ManagedView>();
                container._portraitScreen = (WireableView)screen;
            }
            else
            {
                Component view = prefab.AddComponent(viewType);
                FillPlaceholders(view, prefabId, 0, new List<Type>());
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
            Type[] components;
            if (PREFAB_COMPONENTS.TryGetValue(prefab.name, out components))
            {
                foreach (Type type in components)
                {
                    if (prefab.GetComponent(type) == null)
                    {
                        prefab.AddComponent(type);
                    }
                }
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

        /// <summary>
        /// The view class the prefab id names (see above), or null.
        /// </summary>
        public static Type FindViewType(string prefabId)
        {
            lock (_viewTypes)
            {
                Type result;
                if (!_viewTypes.TryGetValue(prefabId, out result))
                {
                    result = LookUpViewType(prefabId);
                    _viewTypes[prefabId] = result;
                }
                return result;
            }
        }

        private static Type LookUpViewType(string prefabId)
        {
            string name = prefabId.Substring(prefabId.LastIndexOf('/') + 1);
            var names = new List<string> { name, name + VIEW_SUFFIX };
            if (name.EndsWith(SCREEN_SUFFIX, StringComparison.Ordinal) && name.Length > SCREEN_SUFFIX.Length)
            {
                names.Add(name.Substring(0, name.Length - SCREEN_SUFFIX.Length) + VIEW_SUFFIX);
            }

            Assembly assembly = typeof(ViewUtilitites).Assembly;
            foreach (string candidate in names)
            {
                Type type = assembly.GetType(typeof(ViewUtilitites).Namespace + "." + candidate) ?? assembly.GetType(candidate);
                if (IsViewComponent(type))
                {
                    return type;
                }
            }
            foreach (string candidate in names)
            {
                Type contract = assembly.GetType(typeof(ViewUtilitites).Namespace + ".I" + candidate);
                if (contract == null || !contract.IsInterface)
                {
                    continue;
                }
                foreach (Type type in assembly.GetTypes())
                {
                    if (contract.IsAssignableFrom(type) && IsViewComponent(type))
                    {
                        return type;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when a mediator that is not an orientated one (a plain Mediator of one of the view's interfaces, as the
        /// inbox's) serves the view class: such a screen is mediated itself, so it goes on the prefab with no container.
        /// </summary>
        private static bool HasPlainMediator(Type viewType)
        {
            foreach (Type type in typeof(ViewUtilitites).Assembly.GetTypes())
            {
                if (!type.IsAbstract && !typeof(IOrientatedMediator).IsAssignableFrom(type) && Array.Exists(type.GetInterfaces(), contract =>
                    contract.IsGenericType && contract.GetGenericTypeDefinition() == typeof(IMediator<>) && contract.GetGenericArguments()[0].IsAssignableFrom(viewType)))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsViewComponent(Type type)
        {
            return type != null && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type)
                && typeof(IMediatableView).IsAssignableFrom(type);
        }

        /// <summary>
        /// Gives the null object fields of component placeholders (see above). path is the Resources
        /// path of component's object; owners are the component types above this one, so a type
        /// does not get placeholders of itself.
        /// </summary>
        private static void FillPlaceholders(Component component, string path, int depth, List<Type> owners)
        {
            owners.Add(component.GetType());
            foreach (FieldInfo field in SerializedFields(component.GetType()))
            {
                Type type = field.FieldType;
                object value = field.GetValue(component);
                if (value != null)
                {
                    continue;
                }
                if (type == typeof(string))
                {
                    field.SetValue(component, "");
                }
                else if (type.IsArray)
                {
                    field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    field.SetValue(component, Activator.CreateInstance(type));
                }
                else if (depth < PLACEHOLDER_DEPTH && (type == typeof(GameObject) || type == typeof(Transform)))
                {
                    GameObject child = MakeChild(component, path, field.Name);
                    field.SetValue(component, type == typeof(GameObject) ? (object)child : child.transform);
                }
                else if (depth < PLACEHOLDER_DEPTH && IsPlaceholderComponent(type, owners))
                {
                    GameObject child = MakeChild(component, path, field.Name);
                    Component part = child.GetComponent(type) ?? child.AddComponent(type);
                    field.SetValue(component, part);
                    if (type.Namespace == typeof(ViewUtilitites).Namespace || type.Namespace == null)
                    {
                        FillPlaceholders(part, path + "/" + field.Name, depth + 1, owners);
                    }
                }
            }
            owners.RemoveAt(owners.Count - 1);
        }

        private static bool IsPlaceholderComponent(Type type, List<Type> owners)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Transform).IsAssignableFrom(type)
                && Array.IndexOf(GENERIC_TYPES, type) < 0 && !typeof(OrientatedView).IsAssignableFrom(type)
                && !owners.Contains(type);
        }

        private static GameObject MakeChild(Component owner, string path, string name)
        {
            var child = calmefen.ResourcesEx.LoadResourcesOrLocal(path + "/" + name, typeof(GameObject)) as GameObject;
            child.transform.SetParent(owner.transform, false);
            return child;
        }

        /// <summary>
        /// The fields a prefab saves: public or [SerializeField] instance fields that are not hidden
        /// or marked non-serialized, declared below the engine's base classes.
        /// </summary>
        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    if (field.GetCustomAttribute<HideInInspector>() != null)
                    {
                        continue;
                    }
                    yield return field;
                }
            }
        }
    }
}
