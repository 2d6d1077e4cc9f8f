// Stands in for StrangeIoC's injector API (strange.extensions.injector.api) and its exception
// (strange.extensions.injector): bindings of types to types, values or singletons, and the injector.
using System;
using System.Collections.Generic;
using strange.framework.api;

namespace strange.extensions.injector
{
    public class InjectionException : Exception
    {
        public InjectionException(string message) : base(message)
        {
        }
    }
}

namespace strange.extensions.injector.api
{
    public interface IInjectionBinder : IInstanceProvider, IBinder
    {
        IInjector injector { get; }

        IInjectionBinding Bind<T>();
        IInjectionBinding Bind(Type key);
        void Unbind<T>();
        void Unbind(Type key);
        void Unbind(Type key, object name);
        T GetInstance<T>(object name);
        object GetInstance(Type key, object name);
        IInjectionBinding GetBinding<T>();
        IInjectionBinding GetBinding(Type key, object name);
    }

    // A context's binder: it falls back to the binder shared by all joined contexts.
    public interface ICrossContextInjectionBinder : IInjectionBinder
    {
        IInjectionBinder crossContextBinder { get; set; }
    }

    public interface IInjectionBinding
    {
        IList<Type> keys { get; }
        object name { get; }
        bool isCrossContext { get; }

        // Adds a second key that resolves to the same binding.
        IInjectionBinding Bind<T>();
        IInjectionBinding To<T>();
        // A Type binds to that type; any other object binds as a value.
        IInjectionBinding To(object typeOrValue);
        IInjectionBinding ToValue(object value);
        IInjectionBinding ToSingleton();
        IInjectionBinding ToName(object name);
        IInjectionBinding ToName<T>();
        // Moves the binding to the binder shared by every joined context.
        IInjectionBinding CrossContext();
    }

    public interface IInjector
    {
        // Fills the [Inject] properties from the bindings, then calls the [PostConstruct] methods.
        object Inject(object target);

        // The same, with values that go before the bindings for their exact type (a signal's arguments).
        object Inject(object target, IDictionary<Type, object> typedValues);

        // Builds the type with its longest public constructor (arguments from the bindings), then injects it.
        object Instantiate(Type type, IDictionary<Type, object> typedValues);
    }
}
