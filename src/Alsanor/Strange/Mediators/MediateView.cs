/*
 * Mediates the dispatched view: it initialises the view, then creates each mediator registered for
 * the view's type through the injection binder, hands it the view, caches it and registers it.
 * Sub-views the view raises through mediate are mediated the same way; when the view cleans up,
 * its mediators are removed and uncached.
 */
using System;
using System.Collections.Generic;
using strange.extensions.command.impl;

namespace Alsanor.Strange.Mediators
{
    public class MediateView : Command
    {
        [Inject]
        public IMediatableView view { get; set; }

        [Inject]
        public IMediatorMapping mediatorMapping { get; set; }

        [Inject]
        public IMediatorCache mediatorCache { get; set; }

        [Inject]
        public MediateViewSignal mediateView { get; set; }

        public override void Execute()
        {
            // A view the caller does not have (an optional sub-view) is skipped.
            if (view == null)
            {
                return;
            }

            // The command is pooled and reinjected, so the handlers below keep their own references.
            IMediatableView target = view;
            IMediatorCache cache = mediatorCache;
            MediateViewSignal signal = mediateView;
            var mediators = new List<IMediator>();

            Action<IMediatableView> onMediate = subView => signal.Dispatch(subView);
            Action onCleanUp = null;
            onCleanUp = () =>
            {
                target.mediate -= onMediate;
                target.cleanUp -= onCleanUp;
                foreach (IMediator mediator in mediators)
                {
                    mediator.OnRemove();
                    cache.Remove(mediator);
                }
                mediators.Clear();
            };
            target.mediate += onMediate;
            target.cleanUp += onCleanUp;

            target.Init();
            foreach (Type mediatorType in mediatorMapping.Retrieve(target.GetViewType()))
            {
                var mediator = (IMediator)injectionBinder.injector.Instantiate(mediatorType, null);
                mediator.SetView(target);
                cache.Add(mediatorType, mediator);
                mediators.Add(mediator);
                mediator.OnRegister();
            }
        }
    }
}
