/*
 * Base of the mediators: it is given its view, is told when it is registered and removed, and can
 * have further views mediated through the injected MediateViewSignal.
 */
using System;

namespace Alsanor.Strange.Mediators
{
    public abstract class Mediator<TView> : IMediator<TView> where TView : IMediatableView
    {
        [Inject]
        public MediateViewSignal mediateView { get; set; }

        public TView view { get; protected set; }

        public virtual Type viewType
        {
            get { return typeof(TView); }
        }

        /// <summary>
        /// Keeps the view when it is a TView. A view of another kind (an orientated container whose
        /// current screen is the TView) is left for the subclass to resolve.
        /// </summary>
        public virtual void SetView(IMediatableView view)
        {
            if (view is TView)
            {
                this.view = (TView)view;
            }
        }

        public virtual void OnRegister()
        {
        }

        public virtual void OnRemove()
        {
        }

        protected void Mediate(IMediatableView subView)
        {
            mediateView.Dispatch(subView);
        }
    }
}
