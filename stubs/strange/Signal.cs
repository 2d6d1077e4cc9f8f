// Stands in for StrangeIoC's signals (strange.extensions.signal.impl): typed listeners, one-shot listeners and
// base listeners (the command binder's) that get the arguments as an object array.
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.impl
{
    public class BaseSignal
    {
        private Action<BaseSignal, object[]> _baseListener;
        private Action<BaseSignal, object[]> _onceBaseListener;

        public void AddListener(Action<BaseSignal, object[]> callback)
        {
            _baseListener = AddUnique(_baseListener, callback);
        }

        public void AddOnce(Action<BaseSignal, object[]> callback)
        {
            _onceBaseListener = AddUnique(_onceBaseListener, callback);
        }

        public void RemoveListener(Action<BaseSignal, object[]> callback)
        {
            _baseListener -= callback;
            _onceBaseListener -= callback;
        }

        public virtual void RemoveAllListeners()
        {
            _baseListener = null;
            _onceBaseListener = null;
        }

        // The argument types in order; the command binder injects the dispatched values by these types.
        public virtual List<Type> GetTypes()
        {
            return new List<Type>();
        }

        protected void DispatchToBase(object[] args)
        {
            // StrangeIoC exposes this as the public BaseSignal.Dispatch(object[]). Here it is
            // protected, so only the typed Dispatch methods reach the base listeners. The one-shot
            // listeners are taken off before any of them is called, so one added during this
            // dispatch waits for the next.
            Action<BaseSignal, object[]> once = _onceBaseListener;
            _onceBaseListener = null;
            if (_baseListener != null)
            {
                _baseListener(this, args);
            }
            if (once != null)
            {
                once(this, args);
            }
        }

        // Adds the callback unless it is already there (a delegate equals another on the same target and method).
        protected static T AddUnique<T>(T listeners, T callback) where T : Delegate
        {
            if (callback == null)
            {
                return listeners;
            }
            if (listeners != null && Array.IndexOf(listeners.GetInvocationList(), callback) >= 0)
            {
                return listeners;
            }
            return (T)Delegate.Combine(listeners, callback);
        }
    }

    public class Signal : BaseSignal
    {
        private Action _listener;
        private Action _onceListener;

        public void AddListener(Action callback)
        {
            _listener = AddUnique(_listener, callback);
        }

        public void AddOnce(Action callback)
        {
            _onceListener = AddUnique(_onceListener, callback);
        }

        public void RemoveListener(Action callback)
        {
            _listener -= callback;
            _onceListener -= callback;
        }

        public override void RemoveAllListeners()
        {
            _listener = null;
            _onceListener = null;
            base.RemoveAllListeners();
        }

        public void Dispatch()
        {
            Action once = _onceListener;
            _onceListener = null;
            if (_listener != null)
            {
                _listener();
            }
            if (once != null)
            {
                once();
            }
            DispatchToBase(new object[0]);
        }
    }

    public class Signal<T> : BaseSignal
    {
        private Action<T> _listener;
        private Action<T> _onceListener;

        public void AddListener(Action<T> callback)
        {
            _listener = AddUnique(_listener, callback);
        }

        public void AddOnce(Action<T> callback)
        {
            _onceListener = AddUnique(_onceListener, callback);
        }

        public void RemoveListener(Action<T> callback)
        {
            _listener -= callback;
            _onceListener -= callback;
        }

        public override void RemoveAllListeners()
        {
            _listener = null;
            _onceListener = null;
            base.RemoveAllListeners();
        }

        public override List<Type> GetTypes()
        {
            return new List<Type> { typeof(T) };
        }

        public void Dispatch(T type1)
        {
            Action<T> once = _onceListener;
            _onceListener = null;
            if (_listener != null)
            {
                _listener(type1);
            }
            if (once != null)
            {
                once(type1);
            }
            DispatchToBase(new object[] { type1 });
        }
    }

    public class Signal<T, U> : BaseSignal
    {
        private Action<T, U> _listener;
        private Action<T, U> _onceListener;

        public void AddListener(Action<T, U> callback)
        {
            _listener = AddUnique(_listener, callback);
        }

        public void AddOnce(Action<T, U> callback)
        {
            _onceListener = AddUnique(_onceListener, callback);
        }

        public void RemoveListener(Action<T, U> callback)
        {
            _listener -= callback;
            _onceListener -= callback;
        }

        public override void RemoveAllListeners()
        {
            _listener = null;
            _onceListener = null;
            base.RemoveAllListeners();
        }

        public override List<Type> GetTypes()
        {
            return new List<Type> { typeof(T), typeof(U) };
        }

        public void Dispatch(T type1, U type2)
        {
            Action<T, U> once = _onceListener;
            _onceListener = null;
            if (_listener != null)
            {
                _listener(type1, type2);
            }
            if (once != null)
            {
                once(type1, type2);
            }
            DispatchToBase(new object[] { type1, type2 });
        }
    }

    public class Signal<T, U, V> : BaseSignal
    {
        private Action<T, U, V> _listener;
        private Action<T, U, V> _onceListener;

        public void AddListener(Action<T, U, V> callback)
        {
            _listener = AddUnique(_listener, callback);
        }

        public void AddOnce(Action<T, U, V> callback)
        {
            _onceListener = AddUnique(_onceListener, callback);
        }

        public void RemoveListener(Action<T, U, V> callback)
        {
            _listener -= callback;
            _onceListener -= callback;
        }

        public override void RemoveAllListeners()
        {
            _listener = null;
            _onceListener = null;
            base.RemoveAllListeners();
        }

        public override List<Type> GetTypes()
        {
            return new List<Type> { typeof(T), typeof(U), typeof(V) };
        }

        public void Dispatch(T type1, U type2, V type3)
        {
            Action<T, U, V> once = _onceListener;
            _onceListener = null;
            if (_listener != null)
            {
                _listener(type1, type2, type3);
            }
            if (once != null)
            {
                once(type1, type2, type3);
            }
            DispatchToBase(new object[] { type1, type2, type3 });
        }
    }

    public class Signal<T, U, V, W> : BaseSignal
    {
        private Action<T, U, V, W> _listener;
        private Action<T, U, V, W> _onceListener;

        public void AddListener(Action<T, U, V, W> callback)
        {
            _listener = AddUnique(_listener, callback);
        }

        public void AddOnce(Action<T, U, V, W> callback)
        {
            _onceListener = AddUnique(_onceListener, callback);
        }

        public void RemoveListener(Action<T, U, V, W> callback)
        {
            _listener -= callback;
            _onceListener -= callback;
        }

        public override void RemoveAllListeners()
        {
            _listener = null;
            _onceListener = null;
            base.RemoveAllListeners();
        }

        public override List<Type> GetTypes()
        {
            return new List<Type> { typeof(T), typeof(U), typeof(V), typeof(W) };
        }

        public void Dispatch(T type1, U type2, V type3, W type4)
        {
            Action<T, U, V, W> once = _onceListener;
            _onceListener = null;
            if (_listener != null)
            {
                _listener(type1, type2, type3, type4);
            }
            if (once != null)
            {
                once(type1, type2, type3, type4);
            }
            DispatchToBase(new object[] { type1, type2, type3, type4 });
        }
    }
}
