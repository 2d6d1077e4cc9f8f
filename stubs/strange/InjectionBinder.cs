// Stands in for StrangeIoC's injection binder (strange.extensions.injector.impl): bindings kept under their key
// types and names, resolved to a new instance, a lazily made singleton or a value; a context's binder falls back
// to the binder shared across contexts.
using System;
using System.Collections.Generic;
using strange.extensions.injector.api;

namespace strange.extensions.injector.impl
{
    public enum InjectionBindingType
    {
        DEFAULT,
        VALUE,
        SINGLETON
    }

    public class InjectionBinding : IInjectionBinding
    {
        private readonly List<Type> _keys = new List<Type>();

        // The binder whose table holds this binding (the shared one after CrossContext()).
        internal InjectionBinder owner;
        internal object value;
        internal bool valueInjected;
        // What each key held in the owner before this binding took it.
        internal readonly Dictionary<Type, InjectionBinding> replaced = new Dictionary<Type, InjectionBinding>();

        public InjectionBinding(InjectionBinder owner, Type key)
        {
            this.owner = owner;
            _keys.Add(key);
            type = InjectionBindingType.DEFAULT;
        }

        public IList<Type> keys { get { return _keys; } }
        public object name { get; private set; }
        public bool isCrossContext { get; private set; }
        public InjectionBindingType type { get; private set; }
        public Type concreteType { get; private set; }

        public IInjectionBinding Bind<T>()
        {
            if (!_keys.Contains(typeof(T)))
            {
                _keys.Add(typeof(T));
                owner.Attach(this);
            }
            return this;
        }

        public IInjectionBinding To<T>()
        {
            return To(typeof(T));
        }

        public IInjectionBinding To(object typeOrValue)
        {
            Type t = typeOrValue as Type;
            if (t == null)
            {
                return ToValue(typeOrValue);
            }
            concreteType = t;
            value = null;
            if (type == InjectionBindingType.VALUE)
            {
                type = InjectionBindingType.DEFAULT;
            }
            return this;
        }

        public IInjectionBinding ToValue(object value)
        {
            this.value = value;
            valueInjected = false;
            type = InjectionBindingType.VALUE;
            return this;
        }

        public IInjectionBinding ToSingleton()
        {
            if (type != InjectionBindingType.VALUE)
            {
                type = InjectionBindingType.SINGLETON;
            }
            return this;
        }

        public IInjectionBinding ToName(object name)
        {
            owner.Detach(this, true);
            this.name = name;
            owner.Attach(this);
            return this;
        }

        public IInjectionBinding ToName<T>()
        {
            return ToName(typeof(T));
        }

        public IInjectionBinding CrossContext()
        {
            isCrossContext = true;
            owner.MoveToCrossContext(this);
            return this;
        }
    }

    public class InjectionBinder : IInjectionBinder
    {
        private readonly Dictionary<(Type, object), InjectionBinding> _bindings = new Dictionary<(Type, object), InjectionBinding>();
        private readonly Injector _injector;

        public InjectionBinder()
        {
            _injector = new Injector(this);
        }

        public IInjector injector { get { return _injector; } }

        public IInjectionBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        // A new binding replaces any binding this binder held for the same key and name.
        public IInjectionBinding Bind(Type key)
        {
            var binding = new InjectionBinding(this, key);
            Attach(binding);
            return binding;
        }

        public void Unbind<T>()
        {
            Unbind(typeof(T), null);
        }

        public void Unbind(Type key)
        {
            Unbind(key, null);
        }

        public virtual void Unbind(Type key, object name)
        {
            _bindings.Remove((key, name));
        }

        public IInjectionBinding GetBinding<T>()
        {
            return GetBinding(typeof(T), null);
        }

        public virtual IInjectionBinding GetBinding(Type key, object name)
        {
            InjectionBinding binding;
            _bindings.TryGetValue((key, name), out binding);
            return binding;
        }

        public T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T), null);
        }

        public T GetInstance<T>(object name)
        {
            return (T)GetInstance(typeof(T), name);
        }

        public object GetInstance(Type key)
        {
            return GetInstance(key, null);
        }

        public object GetInstance(Type key, object name)
        {
            var binding = GetBinding(key, name) as InjectionBinding;
            if (binding == null)
            {
                throw new InjectionException("GetInstance: no binding for " + Describe(key, name));
            }
            return Resolve(binding);
        }

        // Gives the binding's object, injecting it with this binder (the asking context) where it is new.
        internal object Resolve(InjectionBinding binding)
        {
            switch (binding.type)
            {
                case InjectionBindingType.VALUE:
                    if (!binding.valueInjected)
                    {
                        binding.valueInjected = true;
                        if (binding.value != null)
                        {
                            _injector.Inject(binding.value);
                        }
                    }
                    return binding.value;
                case InjectionBindingType.SINGLETON:
                    if (binding.value == null)
                    {
                        // Stored before injection so that dependency cycles get this same instance.
                        binding.value = _injector.Create(binding.concreteType ?? binding.keys[0]);
                        _injector.Inject(binding.value);
                    }
                    return binding.value;
                default:
                    return _injector.Instantiate(binding.concreteType ?? binding.keys[0], null);
            }
        }

        // Registers the binding under each key, remembering the bindings it replaces.
        internal void Attach(InjectionBinding binding)
        {
            foreach (Type key in binding.keys)
            {
                InjectionBinding current;
                if (_bindings.TryGetValue((key, binding.name), out current) && current != binding)
                {
                    binding.replaced[key] = current;
                }
                _bindings[(key, binding.name)] = binding;
            }
        }

        // Takes the binding off its keys; before a rename it puts back what it replaced (a move to the shared
        // binder does not, so the moved binding is not shadowed by an older local one).
        internal void Detach(InjectionBinding binding, bool restore)
        {
            foreach (Type key in binding.keys)
            {
                InjectionBinding current;
                if (_bindings.TryGetValue((key, binding.name), out current) && current == binding)
                {
                    InjectionBinding previous;
                    if (restore && binding.replaced.TryGetValue(key, out previous))
                    {
                        _bindings[(key, binding.name)] = previous;
                    }
                    else
                    {
                        _bindings.Remove((key, binding.name));
                    }
                }
            }
            binding.replaced.Clear();
        }

        // A plain binder has no shared binder: the binding stays here.
        internal virtual void MoveToCrossContext(InjectionBinding binding)
        {
        }

        internal static string Describe(Type key, object name)
        {
            return key.FullName + (name != null ? " named " + name : "");
        }
    }

    public class CrossContextInjectionBinder : InjectionBinder, ICrossContextInjectionBinder
    {
        public IInjectionBinder crossContextBinder { get; set; }

        // Local bindings come first; the shared binder answers what this context does not bind.
        public override IInjectionBinding GetBinding(Type key, object name)
        {
            IInjectionBinding binding = base.GetBinding(key, name);
            if (binding == null && crossContextBinder != null)
            {
                binding = crossContextBinder.GetBinding(key, name);
            }
            return binding;
        }

        // Removes the local binding, or the shared one when this context has none of its own.
        public override void Unbind(Type key, object name)
        {
            if (base.GetBinding(key, name) != null || crossContextBinder == null)
            {
                base.Unbind(key, name);
            }
            else
            {
                crossContextBinder.Unbind(key, name);
            }
        }

        internal override void MoveToCrossContext(InjectionBinding binding)
        {
            var shared = crossContextBinder as InjectionBinder;
            if (shared == null || shared == this)
            {
                return;
            }
            Detach(binding, false);
            binding.owner = shared;
            shared.Attach(binding);
        }
    }
}
