/*
 * A small event bus keyed by argument type. AddEvent registers a listener for one BaseEventArg
 * subclass on behalf of an owner object; InvokeEvent sends an argument to every listener of its
 * exact type, whoever registered them, with the sender passed through; RemoveAllEvent drops every
 * listener the owner registered. Listeners whose owner is a destroyed engine object are dropped
 * instead of called. Runs on the main thread.
 */
using System;
using System.Collections.Generic;
using calmefen.Base;

public static class EventManagerExtensionsClass
{
    class Listener
    {
        public object owner;
        public Action<object, BaseEventArg> callback;
    }

    static readonly Dictionary<Type, List<Listener>> _listeners = new Dictionary<Type, List<Listener>>();

    /// <summary>
    /// With checkRepeat (the default) the same owner and callback are registered only once for a
    /// type; passing false adds it again on every call, so such callers pair each AddEvent with a
    /// RemoveAllEvent.
    /// </summary>
    public static void AddEvent<T>(this object owner, Action<object, BaseEventArg> callback, bool checkRepeat = true) where T : BaseEventArg
    {
        List<Listener> list;
        if (!_listeners.TryGetValue(typeof(T), out list))
        {
            list = new List<Listener>();
            _listeners[typeof(T)] = list;
        }
        if (checkRepeat)
        {
            foreach (Listener l in list)
            {
                if (ReferenceEquals(l.owner, owner) && l.callback == callback)
                {
                    return;
                }
            }
        }
        list.Add(new Listener { owner = owner, callback = callback });
    }

    public static void RemoveAllEvent(this object owner)
    {
        foreach (List<Listener> list in _listeners.Values)
        {
            list.RemoveAll(l => ReferenceEquals(l.owner, owner));
        }
    }

    /// <summary>
    /// Listeners added or removed by a callback take effect from the next InvokeEvent.
    /// </summary>
    public static void InvokeEvent(this object sender, BaseEventArg arg)
    {
        List<Listener> list;
        if (arg == null || !_listeners.TryGetValue(arg.GetType(), out list))
        {
            return;
        }
        list.RemoveAll(l => ExtensionUtility.IsNull(l.owner));
        foreach (Listener l in list.ToArray())
        {
            l.callback(sender, arg);
        }
    }
}
