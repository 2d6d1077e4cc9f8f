// Stands in for the Unity player loop. Not a Unity type: the host calls Engine.Tick once a frame, builds each scene's
// root objects in sceneLoader, and sends pause/focus; Application.Quit sets quitRequested.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float repeat;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<KeyValuePair<string, bool>> pendingLoads = new List<KeyValuePair<string, bool>>();
        static bool inFrame;
        internal static int building;

        // Builds the root objects of the named scene (called by SceneManager.LoadScene and the additive loads).
        // Awake/OnEnable of the objects it makes run after it returns.
        public static Action<string> sceneLoader;

        public static string activeScene { get; private set; } = "";

        // Raised once a frame after Update, for stand-ins that keep a per-frame queue (Loom, Promises).
        public static event Action onFrame;

        // Set by Application.Quit; the host stops its loop when it sees it.
        public static bool quitRequested { get; private set; }

        public static bool isInFrame
        {
            get { return inFrame; }
        }

        // Runs one frame: scene loads, Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, OnGUI,
        // end-of-frame coroutines, then the destroy queue and scene loads asked for during the frame.
        public static void Tick(float deltaTime)
        {
            if (inFrame)
            {
                throw new InvalidOperationException("Engine.Tick called during a frame.");
            }
            inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                foreach (AsyncOperation op in operations.ToArray())
                {
                    op.Advance();
                }
                operations.RemoveAll(op => op.isDone);
                RunStarts();
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (Runs(mb))
                    {
                        // FixedUpdate runs exactly once per Tick, whatever deltaTime is. Unity
                        // instead steps FixedUpdate on a fixed timestep, so it can run zero, one
                        // or several times in one frame.
                        mb.Call(mb.messages.FixedUpdate);
                    }
                }
                Resume(Coroutine.Phase.Fixed);
                RunStarts();
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (Runs(mb))
                    {
                        mb.Call(mb.messages.Update);
                    }
                }
                onFrame?.Invoke();
                RunInvokes();
                Resume(Coroutine.Phase.Frame);
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (Runs(mb))
                    {
                        mb.Call(mb.messages.LateUpdate);
                    }
                }
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (Runs(mb))
                    {
                        // OnGUI is called once per Tick with no GUI event behind it. Unity calls
                        // OnGUI at least once per event each frame, for layout and repaint as well
                        // as for input events.
                        mb.Call(mb.messages.OnGUI);
                    }
                }
                Resume(Coroutine.Phase.EndOfFrame);
                RunDestroyQueue();
                while (pendingLoads.Count > 0)
                {
                    KeyValuePair<string, bool> load = pendingLoads[0];
                    pendingLoads.RemoveAt(0);
                    DoLoadScene(load.Key, load.Value);
                }
                Input.EndFrame();
                objects.RemoveAll(go => go.destroyed);
                behaviours.RemoveAll(mb => mb.destroyed);
                coroutines.RemoveAll(co => co.done);
            }
            finally
            {
                inFrame = false;
            }
        }

        public static void SendPause(bool paused)
        {
            Broadcast(m => m.OnApplicationPause, paused);
        }

        public static void SendFocus(bool focused)
        {
            Broadcast(m => m.OnApplicationFocus, focused);
        }

        // Destroys every object (DontDestroyOnLoad ones too) and resets time, input and the quit flag.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    go.DestroyTree();
                }
            }
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            operations.Clear();
            destroyQueue.Clear();
            pendingLoads.Clear();
            activeScene = "";
            quitRequested = false;
            building = 0;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Unload();
        }

        internal static void Quit()
        {
            if (quitRequested)
            {
                return;
            }
            quitRequested = true;
            Broadcast(m => m.OnApplicationQuit, null);
            PlayerPrefs.Save();
        }

        static void Broadcast(Func<LifeMessages, System.Reflection.MethodInfo> pick, object arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.lifeAwoken && mb.gameObject.activeInHierarchy)
                {
                    mb.Call(pick(mb.messages), arg);
                }
            }
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.lifeStarted && mb.lifeEnabled;
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                MonoBehaviour[] batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.RunStart();
                }
            }
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.time > Time.time || !invokes.Contains(e))
                {
                    continue;
                }
                if (e.target.destroyed || e.repeat <= 0f)
                {
                    invokes.Remove(e);
                }
                else
                {
                    e.time += e.repeat;
                }
                if (!e.target.destroyed && !e.target.CallByName(e.method, null))
                {
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                }
            }
        }

        static void Resume(Coroutine.Phase phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.Ready(phase))
                {
                    co.Step();
                }
            }
        }

        static void RunDestroyQueue()
        {
            bool any = true;
            while (any)
            {
                any = false;
                for (int i = 0; i < destroyQueue.Count; i++)
                {
                    if (destroyQueue[i].Value <= Time.time)
                    {
                        Object target = destroyQueue[i].Key;
                        destroyQueue.RemoveAt(i);
                        Object.DestroyNow(target);
                        any = true;
                        break;
                    }
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void Register(GameObject go)
        {
            go.inScene = true;
            objects.Add(go);
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour mb)
                {
                    behaviours.Add(mb);
                }
            }
        }

        internal static void Unregister(GameObject go)
        {
            if (!inFrame)
            {
                objects.Remove(go);
            }
        }

        // Live scene objects of a type, for FindObjectOfType: active GameObjects and their components.
        internal static IEnumerable<Object> SceneObjects(Type type)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        // A single load replaces the scene (objects not kept by DontDestroyOnLoad are destroyed); during a frame it
        // happens at the end of the frame.
        internal static void LoadScene(string name, bool additive)
        {
            if (inFrame)
            {
                pendingLoads.Add(new KeyValuePair<string, bool>(name, additive));
            }
            else
            {
                DoLoadScene(name, additive);
            }
        }

        internal static void DoLoadScene(string name, bool additive)
        {
            if (!additive)
            {
                foreach (GameObject go in objects.ToArray())
                {
                    if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad)
                    {
                        go.DestroyTree();
                    }
                }
                activeScene = name;
                Time.LevelLoaded();
            }
            if (sceneLoader == null)
            {
                Debug.LogWarning("No scene loader set; scene '" + name + "' has no objects.");
            }
            else
            {
                // Like a Unity scene: every object exists (and has its fields set) before any Awake runs.
                building++;
                try
                {
                    sceneLoader(name);
                }
                finally
                {
                    building--;
                }
                if (building == 0)
                {
                    foreach (GameObject go in objects.ToArray())
                    {
                        if (!go.destroyed && go.transform.parent == null)
                        {
                            go.RefreshTree();
                        }
                    }
                }
            }
        }
    }
}
