/*
 * Connects the login button view to the Facebook service. On register it subscribes to the button
 * click and to the login and logout events, and it pushes the current state at once. OnRemove
 * undoes the same three subscriptions. Each state change sets the button's label, its enabled
 * state and its visibility, then asks the view to refresh.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class ConnectButtonMediator : Mediator<IConnectButtonView>
    {

        [Inject]
        public IFacebookService facebook { get; set; }

        [Inject]
        public ILocalizationService localizationService { get; set; }

        [Inject]
        public TrackFunnelSignal trackFunnel { get; set; }

        public override void OnRegister()
        {
            view.onClick += OnClick;
            facebook.onLogin += UpdateLoginLabel;
            facebook.onLogout += UpdateLoginLabel;
            UpdateLoginLabel();
            base.OnRegister();
        }

        public override void OnRemove()
        {
            view.onClick -= OnClick;
            facebook.onLogin -= UpdateLoginLabel;
            facebook.onLogout -= UpdateLoginLabel;
            base.OnRemove();
        }

        void UpdateLoginLabel()
        {
            var state = facebook.state;
            // Shows the logout text only while logged in; every other state, including logging in,
            // gets the login text.
            var key = state == FacebookState.LoggedIn ? "button_logout" : "button_login";
            view.loginButtonText = localizationService.GetText(key);
            // Disables the button while a login is in progress so it cannot be pressed twice.
            view.isActive = state != FacebookState.LoggingIn;
            if (!view.canLogout)
            {
                // A view that cannot log out hides itself once logged in, because it would have
                // nothing to offer.
                view.isVisible = state != FacebookState.LoggedIn;
            }
            view.Refresh();
        }

        void OnClick()
        {
        }
    }
}
