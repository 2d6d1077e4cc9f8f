/*
 * Runs work on a thread-pool thread, or hands it back to the Unity main thread (through the runner that
 * Unity3D.Init sets up).
 */
using System;
using System.Threading;
using UnityEngine;

namespace Alsanor.ThreadSafe
{
    public static class Scheduler
    {
        /// <summary>
        /// Runs the action now when called on the main thread; otherwise queues it for the main thread's
        /// next frame. Without a runner (Unity3D.Init not called) it runs at once on the calling thread.
        /// </summary>
        public static void ExecuteOnMainThread(Action action)
        {
            if (Unity3D.IsMainThread || !Unity3D.QueueOnRunner(action))
            {
                action();
            }
        }

        /// <summary>
        /// Runs the action on a thread-pool thread; an exception it throws is logged.
        /// </summary>
        public static void StartOnWorkerThread(Action action)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            });
        }
    }
}
