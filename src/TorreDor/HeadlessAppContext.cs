/*
 * A headless app context that runs the app's binding commands and then starts the app. Headless
 * services are bound after models, commands and mediators, and StartHeadlessApp is chained last.
 */
using strange.extensions.context.api;

namespace TorreDor {
    public class HeadlessAppContext : Hex4Context, IHeadlessHex4Context
    {
        public HeadlessAppContext(IContextView view) : base(view)
        {

        }

        protected override void BindAsyncInitCommands()
        {
            // StartHeadlessApp is placed after BindHeadlessServices so every binding it depends on
            // is registered before it runs.
            BindAsyncInitContextSignal()
            .To<BindCrossContextSignalsFromApp>()
            .To<BindAppSignals>()
            .To<BindAppModels>()
            .To<BindAppCommands>()
            .To<BindAppMediators>()
            .To<BindHeadlessServices>()
            .To<StartHeadlessApp>();
        }

        protected override void BindSyncInitCommands()
        {
            BindSyncInitContextSignal();
        }

    }
}
