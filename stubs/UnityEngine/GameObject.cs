// Stands in for UnityEngine.GameObject: a named, tagged object in the scene holding components, with active state,
// component lookup, Find by name/tag and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool inScene;
        internal bool dontDestroyOnLoad;
        readonly Transform transformValue;

        public GameObject() : this("New Game Object", true)
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        // register=false makes an object outside the scene (a placeholder asset, or a clone being built).
        internal GameObject(string name, bool register)
        {
            this.name = name;
            transformValue = new Transform();
            Attach(transformValue);
            if (register)
            {
                Engine.Register(this);
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return transformValue; }
        }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = transformValue.parent;
                return activeSelfValue && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        public bool CompareTag(string tag)
        {
            // An undefined tag simply compares false here, while Unity logs an error when the tag
            // is not defined.
            return this.tag == tag;
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            activeSelfValue = value;
            RefreshTree();
        }

        // Brings every behaviour below this object in line with its active state (Awake, OnEnable, OnDisable).
        internal void RefreshTree()
        {
            if (!inScene || destroyed)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.Refresh();
                }
            }
            foreach (Transform child in transformValue.children.ToArray())
            {
                child.gameObject.RefreshTree();
            }
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            if (inScene && c is MonoBehaviour mb)
            {
                Engine.behaviours.Add(mb);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return transformValue;
            }
            foreach (object a in componentType.GetCustomAttributes(true))
            {
                if (a.GetType().Name != "RequireComponent")
                {
                    continue;
                }
                foreach (FieldInfo f in a.GetType().GetFields())
                {
                    if (f.FieldType == typeof(Type) && f.GetValue(a) is Type required && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            Component c = Component.Create(componentType);
            Attach(c);
            if (inScene && c is MonoBehaviour mb)
            {
                mb.Refresh();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            var result = new List<Component>();
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            object found = GetComponentInChildren(typeof(T), includeInactive);
            return found == null ? default(T) : (T)found;
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            Collect(type, includeInactive, list, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<Component>();
            Collect(typeof(T), includeInactive, list, false);
            var result = new T[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                result[i] = (T)(object)list[i];
            }
            return result;
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            Collect(type, includeInactive, list, false);
            return list.ToArray();
        }

        // As in Unity, the object asked is always searched, active or not; its children only when active (or includeInactive).
        void Collect(Type type, bool includeInactive, List<Component> list, bool firstOnly)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    list.Add(c);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
            foreach (Transform child in transformValue.children)
            {
                if (!includeInactive && !child.gameObject.activeInHierarchy)
                {
                    continue;
                }
                child.gameObject.Collect(type, includeInactive, list, firstOnly);
                if (firstOnly && list.Count > 0)
                {
                    return;
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            object found = GetComponentInParent(typeof(T));
            return found == null ? default(T) : (T)found;
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transformValue; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    Component c = t.gameObject.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            // Receivers are found on this object even when it is inactive. Unity does not send
            // messages to inactive objects.
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && mb.CallByName(methodName, value))
                {
                    received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal void DestroyTree()
        {
            if (destroyed)
            {
                return;
            }
            var all = new List<GameObject>();
            CollectTree(all);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb.Shutdown();
                    }
                }
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb.CallDestroy();
                    }
                    c.destroyed = true;
                }
                go.destroyed = true;
                Engine.Unregister(go);
            }
            Transform p = transformValue.parent;
            if (p != null)
            {
                p.children.Remove(transformValue);
            }
        }

        void CollectTree(List<GameObject> all)
        {
            all.Add(this);
            foreach (Transform child in transformValue.children)
            {
                child.gameObject.CollectTree(all);
            }
        }

        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split('/');
            bool rootOnly = name.StartsWith("/", StringComparison.Ordinal);
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy || go.name != path[path.Length - 1])
                {
                    continue;
                }
                Transform t = go.transform;
                int i = path.Length - 2;
                while (i >= 0 && t.parent != null && t.parent.name == path[i])
                {
                    t = t.parent;
                    i--;
                }
                if (i < 0 && (!rootOnly || t.parent == null))
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        /// <summary>
        /// A tag that is not defined gives null here, and an empty array from
        /// FindGameObjectsWithTag. Unity throws a UnityException for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.objects)
            {
                if (!go.destroyed && go.tag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var result = new List<GameObject>();
            foreach (GameObject go in Engine.objects)
            {
                if (!go.destroyed && go.tag == tag && go.activeInHierarchy)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }
    }
}
