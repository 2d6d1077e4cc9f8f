/*
 * Base of the screens that an orientated container (OrientatedView, ManagedView) instantiates for
 * the current orientation and whose mediator wires itself to the screen. Refresh redraws the
 * screen from what the mediator set. LockUI guards the button handlers: it accepts one press and
 * then refuses presses until the given time has passed (or UnlockUI runs); a screen that is not
 * active takes no press and stays unlocked. DelayInvoke runs a handler after the button animation.
 * Remove is called by the container just before it despawns or destroys the screen, so it tells
 * the screen's own mediators to go and leaves the object to the container.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TorreDor
{
    public class WireableView : Alsanor.Strange.Mediators.MediatableView, IWireableView
    {
        /// <summary>
        /// Lock time of LockUI when a handler gives none.
        /// </summary>
        public const float DEFAULT_LOCK_TIME = 0.5f;

        private bool _isAcceptInput = true;
        private Coroutine _unlockRoutine;
        private IOrientatedView _orientatedView;

        /// <summary>
        /// The container that made this screen; set by the container right after it instantiates
        /// the screen.
        /// </summary>
        public IOrientatedView orientatedView
        {
            get { return _orientatedView; }
            set { _orientatedView = value; }
        }

        // A screen made by its container is not mediated itself: its sub-views are mediated through the container.
        public override void Mediate(Alsanor.Strange.Mediators.IMediatableView view)
        {
            if (_orientatedView != null) _orientatedView.Mediate(view); else base.Mediate(view);
        }

        public virtual void Refresh()
        {
        }

        /// <summary>
        /// Keeps the screen out of sight while the loading screen is still up: the screen's panel
        /// is made transparent, or, without a panel, the screen is switched off.
        /// </summary>
        public virtual void HideWhenLoading()
        {
            UIPanel panel = GetComponent<UIPanel>();
            if (panel != null)
            {
                panel.alpha = 0f;
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public virtual void ShowAfterLoading()
        {
            UIPanel panel = GetComponent<UIPanel>();
            if (panel != null)
            {
                panel.alpha = 1f;
            }
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// True when the press may go on. The first press locks the screen for delayTime seconds;
        /// presses during that time get false.
        /// </summary>
        protected bool LockUI(float delayTime = DEFAULT_LOCK_TIME)
        {
            if (!gameObject.activeInHierarchy)
            {
                _isAcceptInput = true;
                return false;
            }
            if (!_isAcceptInput)
            {
                return false;
            }
            _isAcceptInput = false;
            _unlockRoutine = StartCoroutine(DelayUnlockUI(delayTime));
            return true;
        }

        /// <summary>
        /// Accepts presses again at once.
        /// </summary>
        public virtual void UnlockUI()
        {
            if (_unlockRoutine != null)
            {
                StopCoroutine(_unlockRoutine);
                _unlockRoutine = null;
            }
            _isAcceptInput = true;
        }

        private IEnumerator DelayUnlockUI(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            _unlockRoutine = null;
            _isAcceptInput = true;
        }

        /// <summary>
        /// Runs action after delay seconds; started with StartCoroutine. A null action is skipped.
        /// </summary>
        protected IEnumerator DelayInvoke(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// The container despawns or destroys the screen after this call, so only the mediators of
        /// the screen itself are told to go.
        /// </summary>
        public override void Remove()
        {
            RaiseCleanUp();
        }
    }
}
