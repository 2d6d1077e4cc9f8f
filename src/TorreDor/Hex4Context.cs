/*
 * Abstract StrangeIoC cross-context that adds signal-based command binding and a two-phase init.
 * Core setup binds the context itself, its view, the injection binder and a singleton
 * SignalCommandBinder. Subclasses then attach commands to the async and sync init signals inside
 * mapBindings. Launch dispatches only the async init signal, while StartSync dispatches the sync
 * one and must be called separately.
 */
using strange.extensions.command.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using Alsanor.Utils;

namespace TorreDor
{
    public abstract class Hex4Context : CrossContext, IHex4Context
    {
        public ICommandBinder commandBinder { get; private set; }
        private int _id;

        public Hex4Context(IContextView view) : base(view)
        {
            // This random tag is used only by ToString, to tell context instances apart in logs.
            _id = SeededRandom.NextInt(100000);
        }
        
        public void StartSync()
        {
            injectionBinder.GetInstance<SyncInitContextSignal>().Dispatch();
        }
        
        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            injectionBinder.Bind<Hex4Context>().ToValue(this);
            injectionBinder.Bind<IContextView>().ToValue(contextView);
            // Both IInstanceProvider and IInjectionBinder resolve to this context's own injection
            // binder.
            injectionBinder.Bind<strange.framework.api.IInstanceProvider>().Bind<IInjectionBinder>().To(injectionBinder);
            injectionBinder.Bind<ICommandBinder>().To<strange.extensions.command.impl.SignalCommandBinder>().ToSingleton();
        }

        protected override void instantiateCoreComponents()
        {
            base.instantiateCoreComponents();
            // It is resolved here, before mapBindings runs in Strange's startup, so the
            // Bind...ContextSignal helpers can use it from the subclass hooks.
            commandBinder = injectionBinder.GetInstance<ICommandBinder>();
        }

        /// <summary>
        /// This replaces the base launch without calling it; sync init waits for StartSync.
        /// </summary>
        public override void Launch()
        {
            injectionBinder.GetInstance<AsyncInitContextSignal>().Dispatch();
        }

        protected override void mapBindings()
        {
            base.mapBindings();
            // Async commands are bound before sync ones, and each hook can use the matching
            // Bind...ContextSignal helper below.
            BindAsyncInitCommands();
            BindSyncInitCommands();
        }
		
		public ICommandBinding BindAsyncInitContextSignal()
        {
            return commandBinder.Bind<AsyncInitContextSignal>();
        }
		
        public ICommandBinding BindSyncInitContextSignal()
        {
            return commandBinder.Bind<SyncInitContextSignal>();
        }

		protected abstract void BindAsyncInitCommands();
		protected abstract void BindSyncInitCommands();

        public override string ToString()
        {
            return string.Format("[Hex4Context: {0}]", _id);
        }

        /// <summary>
        /// The finalizer only logs, which makes it visible when a context is garbage collected.
        /// </summary>
        ~Hex4Context()
        {
            Log.Info("HEX4CONTEXT DESTRUCTOR");
        }
    }
}
