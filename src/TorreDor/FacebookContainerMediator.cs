/*
 * Keeps a Facebook container in step with login state. It subscribes to login and logout, applies
 * the current state once on registration, and mediates the new sub-view whenever the container
 * reports a prefab swap. TearDown-style removal in OnRemove drops both subscriptions.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class FacebookContainerMediator : Mediator<IFacebookContainerView>
    {
        [Inject]
        public IFacebookService facebook { get; set; }

        public override void OnRegister()
        {
            facebook.onLogin += OnFacebookStateChanged;
            facebook.onLogout += OnFacebookStateChanged;
            OnFacebookStateChanged();
            base.OnRegister();
        }

        public override void OnRemove()
        {
            facebook.onLogin -= OnFacebookStateChanged;
            facebook.onLogout -= OnFacebookStateChanged;
            base.OnRemove();
        }

        void OnFacebookStateChanged()
        {
            if(view.FacebookStatusChanged(facebook.state))
            {
                Mediate(view.subView);
            }
        }
    }
}
