/*
 * Starts the headless app once bindings exist. It stamps the ticker's start time, has the context
 * view mediated, then sends the "!Init" managed view event, logging before and after.
 */
using Alsanor.Strange.Mediators;
using strange.extensions.command.impl;

namespace TorreDor
{
    public class StartHeadlessApp : Command
    {
        [Inject]
        public ITimeTicker timeTicker { get; set; }
        [Inject]
        public IContextView view { get; set; }
        [Inject]
        public MediateViewSignal mediateView { get; set; }
        [Inject]
        public ManagedViewEventSignal managedViewEvent { get; set; }

        public override void Execute()
        {
            Log.Info("STARTING APP ...");

            // The start time is set before any view is mediated or initialised, so time reads made
            // during that work already have a reference point.
            timeTicker.startTime = Alsanor.ThreadSafe.Time.EpochTime();
            mediateView.Dispatch(view);
            managedViewEvent.Dispatch("!Init");

            Log.Info("STARTING APP DONE.");
        }
    }
}
