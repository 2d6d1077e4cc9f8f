// Stands in for Loom, the community main-thread dispatcher script: actions queued from any thread run on the main
// thread during the engine's frame (Engine.onFrame), after their delay in seconds of game time has passed.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Loom
{
    struct Queued
    {
        public Action action;
        public float dueTime;
    }

    static readonly List<Queued> queue = new List<Queued>();

    static Loom()
    {
        Engine.onFrame += RunQueued;
    }

    public static void QueueOnMainThread(Action action)
    {
        QueueOnMainThread(action, 0f);
    }

    public static void QueueOnMainThread(Action action, float time)
    {
        lock (queue)
        {
            queue.Add(new Queued { action = action, dueTime = Time.time + time });
        }
    }

    // Runs the actions that are due; one queued while these run waits for the next frame.
    static void RunQueued()
    {
        var due = new List<Action>();
        lock (queue)
        {
            float now = Time.time;
            for (int i = 0; i < queue.Count; i++)
            {
                if (queue[i].dueTime <= now)
                {
                    due.Add(queue[i].action);
                    queue.RemoveAt(i);
                    i--;
                }
            }
        }
        foreach (Action action in due)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
