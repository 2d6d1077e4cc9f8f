// Stands in for UnityEngine.Object: the base of engine objects (name, instance id, destroyed-equals-null,
// Instantiate with field copying, Destroy, DontDestroyOnLoad, FindObjectOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Engine objects count as null once destroyed, and Instantiate copies a whole GameObject tree,
    /// or the GameObject of a given component, remapping references between the copies. Destroy is
    /// queued through Engine, while DestroyImmediate acts at once. The Find methods return what
    /// Engine.SceneObjects yields.
    /// </summary>
    public class Object
    {
        static int lastId;

        internal int instanceId = Interlocked.Increment(ref lastId);
        internal bool destroyed;
        string objectName = "";

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return objectName;
        }

        internal virtual void SetName(string value)
        {
            objectName = value ?? "";
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return this == o;
            }
            return other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a);
            bool bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Clone(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Clone(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Clone(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, null, false, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Clone(original, parent, false, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        static Object Clone(Object original, Transform parent, bool worldStays, bool place, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if (source == null && original is Component)
            {
                source = ((Component)original).gameObject;
            }
            if (source == null)
            {
                // Anything that is neither a GameObject nor a Component gets a shallow copy of
                // every field, unlike Unity, which copies through serialization.
                Object copy = (Object)original.MemberwiseClone();
                copy.instanceId = Interlocked.Increment(ref lastId);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var created = new List<GameObject>();
            GameObject root = CloneTree(source, map, pairs, created);
            root.name = source.name + "(Clone)";
            foreach (var pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            if (parent != null)
            {
                root.transform.SetParent(parent, worldStays);
            }
            if (place)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            foreach (GameObject go in created)
            {
                Engine.Register(go);
            }
            root.RefreshTree();
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map,
            List<KeyValuePair<Component, Component>> pairs, List<GameObject> created)
        {
            var go = new GameObject(source.name, false);
            created.Add(go);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfValue = source.activeSelf;
            map[source] = go;
            Transform st = source.transform;
            Transform t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = Component.Create(c.GetType());
                if (copy is Behaviour b)
                {
                    b.enabledValue = ((Behaviour)c).enabledValue;
                }
                go.Attach(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            for (int i = 0; i < st.childCount; i++)
            {
                GameObject child = CloneTree(st.GetChild(i).gameObject, map, pairs, created);
                child.transform.SetParent(t, false);
            }
            return go;
        }

        static readonly Dictionary<Type, List<FieldInfo>> copiedFields = new Dictionary<Type, List<FieldInfo>>();

        // Copies what Unity would serialize: public fields, [SerializeField] fields and auto-property backing fields
        // (stand-in widgets keep their state in those), remapping references into the cloned hierarchy.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            List<FieldInfo> fields;
            lock (copiedFields)
            {
                if (!copiedFields.TryGetValue(from.GetType(), out fields))
                {
                    fields = new List<FieldInfo>();
                    for (Type t = from.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
                    {
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            if (IsSerialized(f))
                            {
                                fields.Add(f);
                            }
                        }
                    }
                    copiedFields[from.GetType()] = fields;
                }
            }
            foreach (FieldInfo f in fields)
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
            {
                return false;
            }
            bool marked = f.IsPublic || f.Name.StartsWith("<", StringComparison.Ordinal);
            if (!marked)
            {
                foreach (object a in f.GetCustomAttributes(false))
                {
                    if (a.GetType().Name == "SerializeField")
                    {
                        marked = true;
                    }
                }
            }
            if (!marked)
            {
                return false;
            }
            // Once marked, a field passes if it is any value type, any array or any List. This
            // lets through readonly fields, non-[Serializable] structs and multidimensional or
            // nested collections, none of which Unity serializes.
            Type ft = f.FieldType;
            if (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || ft.IsArray)
            {
                return true;
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                return true;
            }
            return IsSerializableClass(ft);
        }

        // A plain [Serializable] class, which Unity keeps by value.
        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && t.IsSerializable && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                if (!array.GetType().GetElementType().IsValueType)
                {
                    for (int i = 0; i < copy.Length; i++)
                    {
                        copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                    }
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object e in list)
                {
                    copy.Add(CopyValue(e, map));
                }
                return copy;
            }
            // Each copy gets its own, its references into the copied hierarchy remapped (an NGUI callback's target).
            if (value != null && IsSerializableClass(value.GetType()))
            {
                object copy = memberwiseClone.Invoke(value, null);
                // Every instance field of the nested object is copied, not only serialized ones.
                // Its non-serialized fields therefore keep their values, whereas a Unity copy
                // gives them their initial values.
                foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    f.SetValue(copy, CopyValue(f.GetValue(value), map));
                }
                return copy;
            }
            return value;
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                Engine.QueueDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyNow(obj);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored, so loaded assets are destroyed as well. Unity refuses
        /// to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.DestroyTree();
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                c.DestroyComponent();
            }
            else
            {
                obj.destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                // For a child object this marks the root of its hierarchy, whereas Unity warns and
                // does nothing for an object that is not a root.
                go.transform.root.gameObject.dontDestroyOnLoad = true;
            }
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.SceneObjects(type))
            {
                return o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (Object o in Engine.SceneObjects(typeof(T)))
            {
                result.Add((T)o);
            }
            return result.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(Engine.SceneObjects(type)).ToArray();
        }
    }
}
