// Stands in for StrangeIoC's injector (strange.extensions.injector.impl): builds objects, fills their [Inject]
// properties (inherited ones too, whatever the setter's access) and calls their [PostConstruct] methods.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using strange.extensions.injector.api;

namespace strange.extensions.injector.impl
{
    public class Injector : IInjector
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private sealed class TypeInfo
        {
            public readonly List<KeyValuePair<PropertyInfo, object>> properties = new List<KeyValuePair<PropertyInfo, object>>();
            public readonly List<MethodInfo> postConstructs = new List<MethodInfo>();
        }

        private static readonly Dictionary<Type, TypeInfo> _infos = new Dictionary<Type, TypeInfo>();

        private readonly InjectionBinder _binder;

        public Injector(InjectionBinder binder)
        {
            _binder = binder;
        }

        public object Inject(object target)
        {
            return Inject(target, null);
        }

        public object Inject(object target, IDictionary<Type, object> typedValues)
        {
            if (target == null)
            {
                throw new InjectionException("Inject: the target is null");
            }
            TypeInfo info = GetInfo(target.GetType());
            foreach (KeyValuePair<PropertyInfo, object> entry in info.properties)
            {
                PropertyInfo property = entry.Key;
                object value = Resolve(property.PropertyType, entry.Value, typedValues, target.GetType().Name + "." + property.Name);
                Invoke(property.SetMethod, target, new object[] { value });
            }
            foreach (MethodInfo method in info.postConstructs)
            {
                Invoke(method, target, null);
            }
            return target;
        }

        public object Instantiate(Type type, IDictionary<Type, object> typedValues)
        {
            return Inject(Create(type), typedValues);
        }

        // Builds the type without injecting it: the longest public constructor, its arguments from the bindings.
        public object Create(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                throw new InjectionException("Cannot create " + type.FullName + ": it is abstract; bind it To() a class");
            }
            // This stub ignores any [Construct] marking and takes the public constructor with the
            // most parameters (the first of them on a tie). StrangeIoC uses a constructor marked
            // [Construct] when the type has one.
            ConstructorInfo best = null;
            foreach (ConstructorInfo ctor in type.GetConstructors())
            {
                if (best == null || ctor.GetParameters().Length > best.GetParameters().Length)
                {
                    best = ctor;
                }
            }
            if (best == null)
            {
                return Activator.CreateInstance(type, true);
            }
            ParameterInfo[] parameters = best.GetParameters();
            var args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                args[i] = Resolve(parameters[i].ParameterType, null, null, type.Name + "(" + parameters[i].Name + ")");
            }
            return Invoke(best, null, args);
        }

        private object Resolve(Type type, object name, IDictionary<Type, object> typedValues, string neededBy)
        {
            object value;
            if (name == null && typedValues != null && typedValues.TryGetValue(type, out value))
            {
                return value;
            }
            var binding = _binder.GetBinding(type, name) as InjectionBinding;
            if (binding == null)
            {
                throw new InjectionException(neededBy + ": no binding for " + InjectionBinder.Describe(type, name));
            }
            return _binder.Resolve(binding);
        }

        private static object Invoke(MethodBase method, object target, object[] args)
        {
            try
            {
                var ctor = method as ConstructorInfo;
                return ctor != null ? ctor.Invoke(args) : method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                throw;
            }
        }

        // The [Inject] properties and [PostConstruct] methods of a type, base classes first, each once.
        private static TypeInfo GetInfo(Type type)
        {
            lock (_infos)
            {
                TypeInfo info;
                if (_infos.TryGetValue(type, out info))
                {
                    return info;
                }
                info = new TypeInfo();
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                var seen = new HashSet<MethodInfo>();
                foreach (Type t in chain)
                {
                    foreach (PropertyInfo property in t.GetProperties(Declared))
                    {
                        var inject = property.GetCustomAttribute<Inject>(true);
                        if (inject != null && property.SetMethod != null && seen.Add(property.SetMethod.GetBaseDefinition()))
                        {
                            info.properties.Add(new KeyValuePair<PropertyInfo, object>(property, inject.name));
                        }
                    }
                    foreach (MethodInfo method in t.GetMethods(Declared))
                    {
                        // Methods run base classes first, then in the order reflection lists them.
                        // This stub does not sort them by a [PostConstruct] priority, as
                        // StrangeIoC does.
                        if (method.GetParameters().Length == 0 && method.GetCustomAttribute<PostConstruct>(true) != null
                            && seen.Add(method.GetBaseDefinition()))
                        {
                            info.postConstructs.Add(method);
                        }
                    }
                }
                _infos[type] = info;
                return info;
            }
        }
    }
}
