// Stands in for StrangeIoC's contexts (strange.extensions.context.api/impl): a context starts itself from its
// constructor; the first cross context made owns the binder that every later context shares.
using strange.extensions.context.api;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.framework.api;

namespace strange.extensions.context.api
{
    public interface IContext : IBinder
    {
        object GetContextView();
        void Launch();
        // Called when the context's view goes away.
        void OnRemove();
    }

    public interface ICrossContextCapable
    {
        ICrossContextInjectionBinder injectionBinder { get; }
    }
}

namespace strange.extensions.context.impl
{
    public class Context : IContext
    {
        // The first context made since the last one was removed; later contexts join it.
        public static IContext firstContext;

        // Runs Start(): addCoreComponents, instantiateCoreComponents, mapBindings, postBindings, then Launch.
        public Context(object view)
        {
            if (firstContext == null)
            {
                firstContext = this;
            }
            contextView = view;
            Start();
        }

        public object contextView { get; set; }

        public object GetContextView()
        {
            return contextView;
        }

        public virtual void Start()
        {
            addCoreComponents();
            instantiateCoreComponents();
            mapBindings();
            postBindings();
            Launch();
        }

        public virtual void Launch()
        {
        }

        public virtual void OnRemove()
        {
            if (firstContext == this)
            {
                firstContext = null;
            }
        }

        // Binds what the context itself needs.
        protected virtual void addCoreComponents()
        {
        }

        // Fetches the core objects bound in addCoreComponents.
        protected virtual void instantiateCoreComponents()
        {
        }

        // The game's bindings.
        protected virtual void mapBindings()
        {
        }

        protected virtual void postBindings()
        {
        }
    }

    public class CrossContext : Context, ICrossContextCapable
    {
        public CrossContext(object view) : base(view)
        {
        }

        public ICrossContextInjectionBinder injectionBinder { get; set; }

        // Makes this context's binder; the first context also makes the shared one, later ones join it.
        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            injectionBinder = new CrossContextInjectionBinder();
            var first = firstContext as CrossContext;
            if (first == null || first == this || first.injectionBinder == null)
            {
                injectionBinder.crossContextBinder = new InjectionBinder();
            }
            else
            {
                injectionBinder.crossContextBinder = first.injectionBinder.crossContextBinder;
            }
        }
    }
}
