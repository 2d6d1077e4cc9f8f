/*
 * Keeps one instance of each manager component (AudioManager and the like) under a single
 * "GameEntry" object that survives scene loads. GetComponentInstance returns the cached instance,
 * else one already in the scene, else a new child object carrying the component. The same object
 * also hosts the coroutines of InvokeS, WaitFor, the hot-update download and the behaviour tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace calmefen.Base
{
    public class GameEntry : MonoBehaviour
    {
        static GameEntry _entry;
        static readonly Dictionary<Type, Component> _instances = new Dictionary<Type, Component>();

        /// <summary>
        /// Created on first use; a destroyed entry compares equal to null and is made again.
        /// </summary>
        static GameEntry Entry
        {
            get
            {
                if (_entry == null)
                {
                    var root = new GameObject("GameEntry");
                    DontDestroyOnLoad(root);
                    _entry = root.AddComponent<GameEntry>();
                }
                return _entry;
            }
        }

        /// <summary>
        /// A cached instance that has been destroyed is dropped and looked up again, so callers
        /// always get a live component.
        /// </summary>
        public static T GetComponentInstance<T>() where T : Component
        {
            Component cached;
            if (_instances.TryGetValue(typeof(T), out cached) && cached != null)
            {
                return (T)cached;
            }
            T instance = FindObjectOfType<T>();
            if (instance == null)
            {
                var target = new GameObject(typeof(T).Name);
                target.transform.SetParent(Entry.transform, false);
                instance = target.AddComponent<T>();
            }
            _instances[typeof(T)] = instance;
            return instance;
        }

        /// <summary>
        /// Forgets the cached instance (called from the component's OnDestroy); the next
        /// GetComponentInstance finds or makes a new one.
        /// </summary>
        public static void RemoveIntance<T>() where T : Component
        {
            _instances.Remove(typeof(T));
        }

        internal static Coroutine StartRoutine(IEnumerator routine)
        {
            return Entry.StartCoroutine(routine);
        }
    }
}
