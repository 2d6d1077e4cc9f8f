/*
 * Plays the intro launch animation and relays input. Refresh finds or creates the animation object
 * and enables the buttons, and a start tap hides the buttons and runs the animation. The
 * animation's finish event is passed to the mediator before the animation object is destroyed and
 * unused assets are unloaded.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class IntroNewView : WireableView, IIntroNewView
    {
        public event Action onStart;
        public event Action onEdit;
        public event Action onAnimationFinished;
        public UILabel startButtonLabel;
        public UILabel loginIncentiveLabel;
        public UILabel loginButtonLabel;
        public ConnectButtonView connectButton;

		public string startButtonText { set { startButtonLabel.text = value; } }
		public string loginIncentiveText { set { loginIncentiveLabel.text = value; } }
		public string facebookLoginText { set { loginButtonLabel.text = value; } }
        public GameObject buttons;
        GameObject _introAnimation;
        IntroAnimatorView _animatorView;
        /// <summary>
        /// Guards OnStart so a second tap during the animation does nothing; it is set back to true
        /// when the animation finishes or the view is removed.
        /// </summary>
        bool _acceptInput;

        public override void Refresh()
        {
            EnsureIntroView();
            NGUITools.SetActive(gameObject, true);
            _acceptInput = true;
			SetButtonsActive(true);
        }

        void EnsureIntroView()
        {
            // An existing object tagged "IntroAnimation" is reused; the prefab is loaded and
            // instantiated only when none is found.
            if (_introAnimation == null)
            {
                _introAnimation = GameObject.FindGameObjectWithTag("IntroAnimation");
            }
            if (_introAnimation == null)
            {
                UnityEngine.Object introPrefab = calmefen.ResourcesEx.LoadResourcesOrLocal("Prefabs/Intro/IntroAnimation");
                _introAnimation = UnityEngine.Object.Instantiate(introPrefab) as GameObject;
                _introAnimation.SetActive(true);
            }
            _introAnimation.SetActive(true);

            _animatorView = _introAnimation.GetComponentInChildren<IntroAnimatorView>();
            _animatorView.onAnimationFinished -= OnAnimationFinished;
            _animatorView.onAnimationFinished += OnAnimationFinished;
        }

        public override void Remove()
        {
            _acceptInput = true;
			SetButtonsActive(false);
            if (_introAnimation != null)
            {
                // Remove only deactivates the animation object; it is destroyed only in
                // OnAnimationFinished.
                _introAnimation.SetActive(false);
            }
            NGUITools.SetActive(gameObject, false);
        }

        public void OnStart()
        {
            if (_acceptInput)
            {
                _acceptInput = false;
				SetButtonsActive(false);
				_animatorView.StartAnimation();
				onStart();
			}
        }

        void OnAnimationFinished()
        {
            if (onAnimationFinished != null)
            {
                onAnimationFinished();
            }

            _acceptInput = true;

            if (_animatorView != null)
            {
                _animatorView.onAnimationFinished -= OnAnimationFinished;
                _animatorView = null;
            }
            if (_introAnimation != null)
            {
                UnityEngine.Object.Destroy(_introAnimation);
                _introAnimation = null;
            }
            // Invoke finds Cleanup by name, so renaming that method silently stops the unload.
            Invoke("Cleanup", 0.5f);
        }

        void Cleanup()
        {
            Resources.UnloadUnusedAssets();
        }

        void SetButtonsActive(bool active)
        {
            // Requires an Animator on buttons; its "active" bool shows or hides them.
            buttons.GetComponent<Animator>().SetBool("active", active);
        }

		public void SetLoginIncentiveTextAction(bool isActive)
        {
			loginIncentiveLabel.gameObject.SetActive(isActive);
        }
    }
}
