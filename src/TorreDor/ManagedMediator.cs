/*
 * Keeps a screen's view in step with the navigation flow by comparing the flow's state for
 * _screenId against the cached _viewState on each transition signal and showing or hiding the view
 * when they differ. Wrapped input callbacks run only while the screen is Visible and no transition
 * is active. OnRegister uses _managedView, so SetView must have set it first.
 */
using System;
using strange.extensions.signal.impl;
using static TorreDor.UIFlow;
using UnityEngine.Purchasing;

namespace TorreDor
{
	public class ManagedMediator<T> : OrientatedMediator<T>, IManageMediator where T : IWireableView 
	{
		[Inject]
		public EscSignal escSignal { get; set; }

		protected ViewState _viewState;
		protected IManagedView _managedView;

		public override void SetView (Alsanor.Strange.Mediators.IMediatableView v) 
		{
			// The as-cast leaves _managedView null when the view isn't an IManagedView, and
			// OnRegister would then throw.
			_managedView = v as IManagedView;
			base.SetView (v);
		}

		
		/// Base Mediator
		
		public override void OnRegister() 
		{
			base.OnRegister ();
			_managedView.uiTransitionState = uiTransitionState;
			uiTransitionSignal.AddListener (HandleUITransitionSignal);
			escSignal.AddListener (OnEsc);
		}

		public override void OnRemove() 
		{
			base.OnRemove();
			// Removing both listeners stops a removed mediator from reacting to transitions or the
			// back key.
			uiTransitionSignal.RemoveListener (HandleUITransitionSignal);
			escSignal.RemoveListener (OnEsc);
		}

		
		/// Handlers
		
		// Base 

		protected virtual void HandleUITransitionSignal (string targetScreenStack) 
		{
			if (uiFlow.GetViewState(_screenId) != _viewState) 
			{
				OnStateChanged ();
			}
		}

		// State 

		protected virtual void OnStateChanged() 
		{
			var oldViewState = _viewState;
			// After a hide the container holds no screen: it is made anew (and wired) before OnShow fills it.
			if (uiFlow.GetViewState(_screenId) != ViewState.Hidden && _orientatedView != null && _orientatedView.currentView == null)
				_orientatedView.SetOrientation (UnityEngine.Screen.orientation);
			// A hidden screen takes no back key (as a removed mediator takes none, see OnRemove); it takes it again when shown.
			if (uiFlow.GetViewState(_screenId) == ViewState.Hidden)
				escSignal.RemoveListener (OnEsc);
			else
				escSignal.AddListener (OnEsc);
			switch (uiFlow.GetViewState(_screenId)) 
			{
			    case ViewState.Visible:
					_viewState = ViewState.Visible;
					// Showing happens only when coming from Hidden or the default value, so moving
					// between Visible and Background keeps the view shown without another refresh.
					if (oldViewState == ViewState.Hidden || oldViewState == default(ViewState)) 
                        OnShow ();
                    break;
			    case ViewState.Background:
					_viewState = ViewState.Background;
					if (oldViewState == ViewState.Hidden || oldViewState == default(ViewState)) 
						OnShow ();
					break;
			    case ViewState.Hidden:
					_viewState = ViewState.Hidden;
					// Hiding runs on every switch to Hidden, with CleanUp passed to the view as
					// its callback.
					OnHide ();
					break;
			}
		}

		protected virtual void OnShow() 
		{
			_managedView.Show ();
			RefreshView ();
            worldMapDragSignal.Dispatch();
        }

		protected virtual void OnHide() 
		{
			_managedView.Hide (CleanUp);
            worldMapDragSignal.Dispatch();
        }

		
		/// Input 

		protected virtual System.Action ExecuteIfAcceptingInput (System.Action callback) 
		{
			// The check runs when the delegate is invoked, not when it is built, so a handler
			// wired once follows later state changes.
			return delegate{
				IfAcceptingInput (callback);
			};
		}

		protected virtual void IfAcceptingInput (System.Action callback) 
		{
			if (IsAcceptingInput ()) 
			{
				callback ();
			}
		}

		protected virtual bool IsAcceptingInput() 
		{
			return _viewState == ViewState.Visible && !uiTransitionState.transitionsActive;
		}

		
		/// Base
		
		protected override void OnOrientationChanged (UnityEngine.ScreenOrientation newOrientation) 
		{
			// Hidden screens skip orientation updates.
			if (_viewState == ViewState.Visible || _viewState == ViewState.Background) 
			{
				base.OnOrientationChanged (newOrientation);
			}
		}


		protected virtual void OnEsc() { }
	}
}
