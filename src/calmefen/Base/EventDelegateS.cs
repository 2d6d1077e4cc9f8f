/*
 * A callback stored as a target behaviour plus a method name and optional arguments, so it can be
 * set from data (AudioManager.AddCallBack) and invoked later. Execute finds the method by name and
 * argument count, public or not, and does nothing once the target has been destroyed.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace calmefen.Base
{
    public class EventDelegateS
    {
        MonoBehaviour _target;
        string _methodName;
        object[] _parameters = new object[0];

        public void Set(MonoBehaviour target, string methodName)
        {
            _target = target;
            _methodName = methodName;
        }

        public void SetParammater(params object[] parameters)
        {
            _parameters = parameters ?? new object[0];
        }

        public void Execute()
        {
            if (_target == null || string.IsNullOrEmpty(_methodName))
            {
                return;
            }
            MethodInfo method = FindMethod(_target.GetType(), _methodName, _parameters.Length);
            if (method == null)
            {
                Debug.LogError("EventDelegateS: no method " + _methodName + " with " + _parameters.Length + " parameters on " + _target.GetType().Name);
                return;
            }
            method.Invoke(_target, _parameters);
        }

        static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount)
                    {
                        return m;
                    }
                }
            }
            return null;
        }
    }
}
