/*
 * Base of the mediators whose view is a screen inside an orientated container (OrientatedView,
 * ManagedView). The mediator is registered for the container; its view is the screen the container
 * holds for the current orientation. Each time the container makes a new screen (wireUp), the
 * mediator tears down its handlers on the old screen and wires them to the new one. The screen is
 * made at once on register, so a managed mediator can fill it before the flow shows it (ManagedMediator
 * has it made anew before it is shown after a hide). _screenId is the UI flow screen whose
 * prefab is the container. The shared services the screens use are injected here.
 */
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
    public class OrientatedMediator<T> : Mediator<T>, IOrientatedMediator where T : IWireableView
    {
        [Inject]
        public IUIFlow uiFlow { get; set; }

        [Inject]
        public ManagedViewEventSignal managedViewEvent { get; set; }

        [Inject]
        public UITransitionSignal uiTransitionSignal { get; set; }

        [Inject]
        public IUITransitionState uiTransitionState { get; set; }

        [Inject]
        public WorldMapDragSignal worldMapDragSignal { get; set; }

        [Inject]
        public ILocalizationService localizationService { get; set; }

        [Inject]
        public IAudioService audioService { get; set; }

        protected IOrientatedView _orientatedView;
        protected string _screenId = "";

        private bool _isWired;
        private ScreenOrientationService _orientationService;

        public override void SetView(IMediatableView v)
        {
            _orientatedView = v as IOrientatedView;
            base.SetView(v);
        }

        public override void OnRegister()
        {
            base.OnRegister();
            IMediatableView registered = _orientatedView != null ? _orientatedView : (IMediatableView)view;
            if (registered != null && !string.IsNullOrEmpty(registered.viewId))
            {
                _screenId = uiFlow.GetScreenId(registered.viewId);
            }

            if (_orientatedView == null)
            {
                // A screen mediated on its own, without a container.
                if (view != null)
                {
                    WireUp();
                    _isWired = true;
                }
                return;
            }

            _orientatedView.wireUp += OnWireUp;
            _orientationService = Object.FindObjectOfType<ScreenOrientationService>();
            if (_orientationService != null)
            {
                _orientationService.orientationHasChanged += OnOrientationChanged;
            }

            if (_orientatedView.currentView != null)
            {
                OnWireUp();
            }
            else
            {
                _orientatedView.SetOrientation(CurrentOrientation());
            }
        }

        public override void OnRemove()
        {
            if (_orientatedView != null)
            {
                _orientatedView.wireUp -= OnWireUp;
            }
            if (_orientationService != null)
            {
                _orientationService.orientationHasChanged -= OnOrientationChanged;
                _orientationService = null;
            }
            CleanUp();
            base.OnRemove();
        }

        /// <summary>
        /// Adds the mediator's handlers to the screen in view.
        /// </summary>
        protected virtual void WireUp()
        {
        }

        /// <summary>
        /// Takes the mediator's handlers off the screen in view.
        /// </summary>
        protected virtual void TearDown()
        {
        }

        /// <summary>
        /// Fills the screen from the models; called when the screen is shown or made anew.
        /// </summary>
        public virtual void RefreshView()
        {
        }

        /// <summary>
        /// The container has gone to the orientation's screen; a new screen is wired and filled.
        /// </summary>
        protected virtual void OnOrientationChanged(ScreenOrientation newOrientation)
        {
            if (_orientatedView == null)
            {
                return;
            }
            IMediatableView before = _orientatedView.currentView;
            _orientatedView.SetOrientation(newOrientation);
            if (_orientatedView.currentView != before)
            {
                RefreshView();
            }
        }

        /// <summary>
        /// The container's screen is gone: the handlers come off it. It stays the mediator's view
        /// until the next screen is made, so a callback still due (a hide animation's end, a late
        /// answer) reaches that screen, not a null view.
        /// </summary>
        protected virtual void CleanUp()
        {
            if (_isWired)
            {
                TearDown();
                _isWired = false;
            }
        }

        private void OnWireUp()
        {
            if (_isWired)
            {
                TearDown();
                _isWired = false;
            }
            IMediatableView screen = _orientatedView.currentView;
            if (!(screen is T))
            {
                view = default(T);
                return;
            }
            view = (T)screen;
            WireUp();
            _isWired = true;
        }

        private static ScreenOrientation CurrentOrientation()
        {
            return Screen.orientation;
        }
    }
}
