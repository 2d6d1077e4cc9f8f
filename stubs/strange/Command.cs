// Stands in for StrangeIoC's command API (strange.extensions.command.api) and Command base class
// (strange.extensions.command.impl): a command runs Execute() and can Retain() itself until Release() or Fail().
using System;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.pool.api;
using strange.extensions.signal.impl;

namespace strange.extensions.command.api
{
    public interface ICommandBinder
    {
        // The binding for a signal type (the signal is bound as a singleton if nothing binds it yet).
        ICommandBinding Bind<T>();
        ICommandBinding Bind(Type signalType);
        void Unbind<T>();
        // A signal type, or a signal instance standing for its type.
        void Unbind(object key);
        // The listener the binder adds to every bound signal.
        void ReactTo(BaseSignal signal, object[] args);
    }

    public interface ICommandBinding
    {
        // Adds a command to the chain; the chain runs in the order listed.
        ICommandBinding To<T>();
        ICommandBinding To(Type commandType);
        // A retained command holds the next one back until it is released; a failed one ends the chain.
        ICommandBinding InSequence();
        // The binding is removed after the signal fires once.
        ICommandBinding Once();
        // Finished command objects are kept and reused.
        ICommandBinding Pooled();
        // A later Bind of the same signal replaces this binding instead of adding to it.
        ICommandBinding Weak();
    }
}

namespace strange.extensions.command.impl
{
    public class Command : IPoolable
    {
        // Set by the command binder before Execute: the binders of the context that runs the command.
        public IInjectionBinder injectionBinder { get; set; }
        public ICommandBinder commandBinder { get; set; }

        public bool retain { get; private set; }
        public bool failed { get; private set; }

        internal bool executing;
        internal Action<Command> onDone;

        public virtual void Execute()
        {
        }

        // Keeps the command running after Execute returns, until Release() or Fail().
        public void Retain()
        {
            retain = true;
        }

        public void Release()
        {
            retain = false;
            if (!executing)
            {
                Finish();
            }
        }

        // Ends the command and stops the sequence it belongs to.
        public void Fail()
        {
            failed = true;
            Release();
        }

        public void Restore()
        {
            retain = false;
            failed = false;
            onDone = null;
        }

        internal void Finish()
        {
            Action<Command> done = onDone;
            onDone = null;
            if (done != null)
            {
                done(this);
            }
        }
    }
}
