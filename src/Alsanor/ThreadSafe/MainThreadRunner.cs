/*
 * The component Unity3D.Init puts on a hidden, kept-alive object: each frame its Update runs, in order,
 * the actions other threads queued for the main thread.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.ThreadSafe
{
    internal class MainThreadRunner : MonoBehaviour
    {
        private static readonly object _lock = new object();
        private static List<Action> _queued = new List<Action>();
        private static List<Action> _running = new List<Action>();

        internal static void Enqueue(Action action)
        {
            lock (_lock)
            {
                _queued.Add(action);
            }
        }

        private void Update()
        {
            lock (_lock)
            {
                List<Action> swap = _running;
                _running = _queued;
                _queued = swap;
            }
            for (int i = 0; i < _running.Count; i++)
            {
                try
                {
                    _running[i]();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            _running.Clear();
        }
    }
}
