// Stands in for UnityEngine.Behaviour and UnityEngine.MonoBehaviour: enabled state, the lifecycle messages found by
// name (Awake, OnEnable, Start, Update, ...), coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue != value)
                {
                    enabledValue = value;
                    if (this is MonoBehaviour mb)
                    {
                        mb.Refresh();
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && owner != null && owner.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool lifeAwoken;
        internal bool lifeStarted;
        internal bool lifeEnabled;
        internal List<Coroutine> lifeCoroutines;

        internal LifeMessages messages
        {
            get { return LifeMessages.For(GetType()); }
        }

        // Brings this behaviour in line with its object's active state and its enabled flag.
        internal void Refresh()
        {
            if (destroyed || owner == null || !owner.inScene || owner.destroyed || Engine.building > 0)
            {
                return;
            }
            bool active = owner.activeInHierarchy;
            if (active && !lifeAwoken)
            {
                lifeAwoken = true;
                Call(messages.Awake);
                if (destroyed || !owner.activeInHierarchy)
                {
                    return;
                }
            }
            bool want = active && enabledValue;
            if (want && !lifeEnabled)
            {
                lifeEnabled = true;
                Call(messages.OnEnable);
                if (!lifeStarted)
                {
                    Engine.pendingStart.Add(this);
                }
            }
            else if (!want && lifeEnabled)
            {
                lifeEnabled = false;
                Call(messages.OnDisable);
            }
            if (!active)
            {
                StopAllCoroutines();
            }
        }

        internal void RunStart()
        {
            if (lifeStarted || destroyed || !lifeEnabled)
            {
                return;
            }
            lifeStarted = true;
            object result = Call(messages.Start);
            if (result is IEnumerator routine && !destroyed)
            {
                StartCoroutine(routine);
            }
        }

        internal object Call(MethodInfo method, params object[] args)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(this, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // Calls a method by name with no argument or with one (SendMessage, Invoke); false when there is none.
        internal bool CallByName(string methodName, object value)
        {
            MethodInfo m = LifeMessages.FindByName(GetType(), methodName);
            if (m == null)
            {
                return false;
            }
            Call(m, value);
            return true;
        }

        // OnDisable and stopping coroutines and invokes, before OnDestroy.
        internal void Shutdown()
        {
            if (lifeEnabled)
            {
                lifeEnabled = false;
                Call(messages.OnDisable);
            }
            StopAllCoroutines();
            CancelInvoke();
        }

        internal void CallDestroy()
        {
            if (lifeAwoken && !destroyed)
            {
                Call(messages.OnDestroy);
            }
        }

        internal override void DestroyComponent()
        {
            Shutdown();
            CallDestroy();
            base.DestroyComponent();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = LifeMessages.FindByName(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value }), methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (destroyed || owner == null || !owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            if (lifeCoroutines == null)
            {
                lifeCoroutines = new List<Coroutine>();
            }
            lifeCoroutines.Add(co);
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (lifeCoroutines != null)
            {
                foreach (Coroutine co in lifeCoroutines.ToArray())
                {
                    if (co.routine == routine)
                    {
                        co.Stop();
                    }
                }
            }
        }

        public void StopCoroutine(string methodName)
        {
            if (lifeCoroutines != null)
            {
                foreach (Coroutine co in lifeCoroutines.ToArray())
                {
                    if (co.methodName == methodName)
                    {
                        co.Stop();
                    }
                }
            }
        }

        public void StopAllCoroutines()
        {
            if (lifeCoroutines != null)
            {
                foreach (Coroutine co in lifeCoroutines.ToArray())
                {
                    co.Stop();
                }
            }
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.InvokeEntry { target = this, method = methodName, time = Time.time + time, repeat = -1f });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // There is no check on repeatRate here, unlike Unity, which throws a UnityException
            // for a negative rate or one too small to repeat on.
            Engine.invokes.Add(new Engine.InvokeEntry { target = this, method = methodName, time = Time.time + time, repeat = repeatRate });
        }

        public void CancelInvoke()
        {
            Engine.invokes.RemoveAll(e => e.target == (object)this);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(e => e.target == (object)this && e.method == methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.invokes.Exists(e => e.target == (object)this && e.method == methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    // The lifecycle methods of one MonoBehaviour type, found by name at any access level (inherited too).
    internal sealed class LifeMessages
    {
        static readonly Dictionary<Type, LifeMessages> cache = new Dictionary<Type, LifeMessages>();
        static readonly Type[] none = Type.EmptyTypes;
        static readonly Type[] oneBool = { typeof(bool) };

        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnGUI;
        public MethodInfo OnApplicationPause, OnApplicationFocus, OnApplicationQuit;

        public static LifeMessages For(Type type)
        {
            lock (cache)
            {
                if (!cache.TryGetValue(type, out LifeMessages m))
                {
                    m = new LifeMessages
                    {
                        Awake = Find(type, "Awake", none),
                        OnEnable = Find(type, "OnEnable", none),
                        Start = Find(type, "Start", none),
                        Update = Find(type, "Update", none),
                        LateUpdate = Find(type, "LateUpdate", none),
                        FixedUpdate = Find(type, "FixedUpdate", none),
                        OnDisable = Find(type, "OnDisable", none),
                        OnDestroy = Find(type, "OnDestroy", none),
                        OnGUI = Find(type, "OnGUI", none),
                        OnApplicationPause = Find(type, "OnApplicationPause", oneBool),
                        OnApplicationFocus = Find(type, "OnApplicationFocus", oneBool),
                        OnApplicationQuit = Find(type, "OnApplicationQuit", none)
                    };
                    cache[type] = m;
                }
                return m;
            }
        }

        static MethodInfo Find(Type type, string name, Type[] args)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, args, null);
                if (m != null && !m.IsAbstract)
                {
                    return m;
                }
            }
            return null;
        }

        public static MethodInfo FindByName(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        return m;
                    }
                }
            }
            return null;
        }
    }
}
