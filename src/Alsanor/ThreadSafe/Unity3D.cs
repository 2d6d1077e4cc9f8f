/*
 * The bridge between worker threads and the Unity main thread. Init, called on the main thread, records
 * that thread and sets up the runner that executes work queued for it once a frame. Paths gives the
 * engine's data folders.
 */
using System.Threading;
using UnityEngine;

namespace Alsanor.ThreadSafe
{
    public static class Unity3D
    {
        private const string RunnerName = "Alsanor.ThreadSafe.MainThreadRunner";

        private static int _mainThreadId = -1;
        private static MainThreadRunner _runner;

        public static class Paths
        {
            /// <summary>
            /// Application.persistentDataPath (read each time, so a folder changed by the host is seen).
            /// </summary>
            public static string PersistentDataPath
            {
                get { return Application.persistentDataPath; }
            }

            /// <summary>
            /// Application.dataPath.
            /// </summary>
            public static string ApplicationDataPath
            {
                get { return Application.dataPath; }
            }
        }

        /// <summary>
        /// Records the calling thread as the main thread and makes sure the runner object exists. Safe to
        /// call more than once; call it on the main thread.
        /// </summary>
        public static void Init()
        {
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
            if (_runner == null)
            {
                GameObject go = new GameObject(RunnerName);
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<MainThreadRunner>();
            }
        }

        /// <summary>
        /// True on the thread that called Init, and on any thread while Init has not been called.
        /// </summary>
        public static bool IsMainThread
        {
            get { return _mainThreadId < 0 || Thread.CurrentThread.ManagedThreadId == _mainThreadId; }
        }

        /// <summary>
        /// Queues the action for the runner when it is alive (true); false when there is none to run it.
        /// </summary>
        internal static bool QueueOnRunner(System.Action action)
        {
            if (_runner == null)
            {
                return false;
            }
            MainThreadRunner.Enqueue(action);
            return true;
        }
    }
}
