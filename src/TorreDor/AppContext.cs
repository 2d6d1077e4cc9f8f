/*
 * Sets up the application context in two phases: an asynchronous chain that binds cross-context
 * signals, app signals, models, commands and mediators, and a synchronous chain that binds
 * services, initialises the user and syncs initial data.
 */
using strange.extensions.context.api;
using strange.extensions.signal.impl;

namespace TorreDor
{

    public class AppContext : Hex4Context
    {

        public AppContext(IContextView view) : base (view)
        {
        }

        protected override void BindAsyncInitCommands()
        {
            BindAsyncInitContextSignal()
            .To<BindCrossContextSignalsFromApp>()
            .To<BindAppSignals>()
            .To<BindAppModels>()
            .To<BindAppCommands>()
            .To<BindAppMediators>();
        }

        protected override void BindSyncInitCommands()
        {
            BindSyncInitContextSignal()
            .To<BindServices>()
            .To<InitUser>()
            .To<InitialSyncData>();
            // This binding sits outside the sync chain, so InitApp runs only when
            // FinishInitContextSignal is dispatched.
            commandBinder.Bind<FinishInitContextSignal>().To<InitApp>();
        }

        public class FinishInitContextSignal:Signal{}

    }

}
