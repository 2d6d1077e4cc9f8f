/*
 * Displays the login button: the mediator writes the label text, the enabled flag and the
 * visibility, and Refresh applies all three to the NGUI objects. Clicks are forwarded through the
 * onClick event.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{

    public class ConnectButtonView : MediatableView, IConnectButtonView
    {
        public bool useLogout;

        public UILabel loginButtonLabel;

        private UIButton _button;

        /// <summary>
        /// Exposes the inspector flag that decides whether the mediator may keep the button visible
        /// after login.
        /// </summary>
        public bool canLogout { get { return useLogout; } }

        public string loginButtonText { private get; set; }

        public bool isActive { private get; set; }

        public bool isVisible { private get; set; }

        protected override void Awake()
        {
            _button = GetComponent<UIButton>();
            // Defaults to visible and enabled so that the first Refresh shows a usable button
            // before any state is set.
            isVisible = true;
            isActive = true;
            base.Awake();
        }

        public void Refresh()
        {
            NGUITools.SetActive(gameObject, isVisible);

            if (loginButtonLabel != null)
            {
                loginButtonLabel.text = loginButtonText;
            }

            if (_button != null)
            {
                _button.isEnabled = isActive;
            }
        }

        public void OnButtonClick()
        {
            onClick();
        }

        /// <summary>
        /// Starts with an empty handler, so OnButtonClick can invoke the event without a null check
        /// even after every added handler is removed.
        /// </summary>
        public event Action onClick = () =>
        {
        };
    }
}
