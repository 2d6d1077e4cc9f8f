/*
 * An identity provider that authenticates with whatever passport was last set: SetPassport builds
 * an Identity tagged with the fixed id "game_center", and Authenticate hands that Identity to the
 * handler wrapped by Maybe.Return.
 */
#region Usings

using Alsanor.Lambda.Control.Monad;
using Alsanor.Services.Identity;

#endregion

namespace TorreDor
{
    public class DummyIdentityProvider : IIdentityProvider
    {
        private Identity _identity;

        public void SetPassport(string userId, string userName)
        {
            _identity = new Identity {IdentityProvider = this, Passport = new Passport {UserId = userId, UserName = userName, ProviderId = Id}};
        }

        public string Id
        {
            get { return "game_center"; }
        }

        public void Authenticate(AuthenticationResultHandler resultHandler)
        {
            // If SetPassport was never called, _identity is still null and that null is what goes
            // to Maybe.Return.
            resultHandler(Maybe.Return(_identity));
        }
    }
}
