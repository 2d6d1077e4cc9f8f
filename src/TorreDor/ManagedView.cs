/*
 * Orientation-aware view whose Show and Hide fire Animator triggers through a coroutine that
 * coordinates with a shared IUITransitionState. Each animation registers as an active transition
 * and can first wait out the longest duration other views have registered. It then fires its
 * trigger, registers its own clip length and unregisters when done. Show activates the current
 * view before animating; Hide deactivates and cleans it up only after its animation, then calls
 * the given callback. Both lock UI input through NGUIMask, when one exists, for the longest
 * transition time.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TorreDor
{
    public class ManagedView : OrientatedView, IManagedView
    {
        /// <summary>
        /// Upper bound in seconds for the NGUIMask lock and for any clip length read from the
        /// animator.
        /// </summary>
        private const float MAX_UI_TRANSITION_DURATION = 0.4f;
        
        private Animator animator;
        
        private bool _inTransition;

        /// <summary>
        /// This must be set before Show, Hide or TriggerAnimation runs, because the coroutine uses
        /// it without a null check.
        /// </summary>
        public IUITransitionState uiTransitionState { private get; set; }

        protected override void Awake()
        {
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }
            base.Awake();   
        }
        
        public virtual void Show()
        {
            // SetOrientation has to leave _currentView set, because the next check dereferences
            // it.
            if (_currentView == null)
            {
                SetOrientation(_currentOrientation);
            }
            
            if (!_currentView.gameObject.activeSelf)
            {
                _currentView.gameObject.SetActive(true);    
            }
            
            if (animator != null)
            {
                // delayStart is true, so the show waits out the duration other views have
                // registered, for example a Hide that started without delay.
                TriggerAnimation("Show", true);
            }

            if (NGUIMask.CurrentInstance != null)
            {
                NGUIMask.CurrentInstance.LockUI(MAX_UI_TRANSITION_DURATION);
            }
        }

        public virtual void Hide(Action callback)
        {
            if (animator != null)
            {
                // The view is deactivated only from the coroutine's callback, after the clip has
                // played.
                TriggerAnimation("Hide", false, () => OnHide(callback));
            }
            else
            {
                OnHide(callback);
            }

            if (NGUIMask.CurrentInstance != null)
            {
                NGUIMask.CurrentInstance.LockUI(MAX_UI_TRANSITION_DURATION);
            }
        }
        
        private void OnHide(Action callback)
        {
            if (_currentView != null && _currentView.gameObject.activeSelf)
            {
                _currentView.gameObject.SetActive(false);
            }
            
            CleanupCurrentView();
            
            if (callback != null)
            {
                callback();
            }
        }
        
        public override void Remove()
        {
            try
            {
                var uiRoot = GetComponentInParent(typeof(IUIRootView)) as IUIRootView;
                if (uiRoot != null)
                {
                    // Removing this entry lets HandleManagedViewEvent treat a lazy screen as
                    // unattached and create it again later. Any exception from the lookup is
                    // ignored, so base removal still runs.
                    uiRoot.attachedPrefabs.Remove(viewId);
                }
            }
            catch (Exception)
            {
            }
            
            base.Remove();
        }

        public void TriggerAnimation(string animationTrigger, bool delayStart = false, Action callback = null)
        {
            StartCoroutine(TriggerAnimationCoroutine(animationTrigger, callback, delayStart));
        }
        
        private IEnumerator TriggerAnimationCoroutine(string animationTrigger, Action callback = null, bool delayStart = false)
        {
            // Registration happens before any yield, so views starting in the same frame already
            // count this one as in transition.
            HandleRegisterTransition();
            
            // wait one frame for a potentially transitionDuration increase 
            yield return null;

            if (delayStart)
            {
                yield return null;
                // wait transition duration to ensure exclusive execution
                yield return new WaitForSeconds(uiTransitionState.transitionDuration);
            }
            
            // another wait frame after the potential transition duration
            yield return null;
            
            if (animator != null)
            {
                // trigger animation event
                animator.ResetTrigger("Show");
                animator.ResetTrigger("Hide");
                animator.SetTrigger(animationTrigger);

                // pre-register transition time of UIView to 0.2f
                // this ensures that initial changes of Hide will be handled it's elements and the animation
                // itself without any delay
                uiTransitionState.RegisterTransitionDuration(0.2f);
                
                // after transition duration was updated to 0.2
                yield return null;

                // wait a frame for updated transition values
                yield return null;
                var animationClipLength = animator.GetCurrentAnimatorStateInfo(0).length;

                // safety check for insane length
                animationClipLength = Math.Min(animationClipLength, MAX_UI_TRANSITION_DURATION);

                // A 1.2 s clip is capped at 0.4 s here. A 0.1 s clip leaves the 0.2 s registered
                // above in place, because RegisterTransitionDuration keeps the maximum.
                uiTransitionState.RegisterTransitionDuration(animationClipLength);

                // keep our time
                yield return new WaitForSeconds(animationClipLength);
            }

            // This is reached even when the animator is gone, so a coroutine that finishes always
            // releases the count it registered.
            HandleUnregisterTransition();

            if (callback != null)
            {
                callback();
            }
        }
        
        private void HandleRegisterTransition()
        {
            uiTransitionState.RegisterTransition();
            _inTransition = true;
        }

        private void HandleUnregisterTransition()
        {
            _inTransition = false;
            uiTransitionState.UnregisterTransition();
            
        }

        protected override void OnDestroy()
        {
            // Unity stops a destroyed object's coroutines, so without this the count would never
            // drop and the shared duration would never reset to 0.
            if (_inTransition)
            {
                HandleUnregisterTransition();
            }
            
            base.OnDestroy();
        }
    }
}
