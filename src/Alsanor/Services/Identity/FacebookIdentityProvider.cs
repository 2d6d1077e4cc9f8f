/*
 * Stores a Facebook user supplied by the caller and hands it back on authentication.
 * setFacebookUser must run before Authenticate; otherwise the stored identity is still null when
 * it is wrapped and passed to the handler.
 */
using Alsanor.Lambda.Control.Monad;
using Alsanor.Lambda.Data;

namespace Alsanor.Services.Identity
{
    internal class FacebookIdentityProvider : IIdentityProvider
    {
        private Identity facebookIdentity;

        public string Id => "facebook";

        public Unit setFacebookUser(string userId, string username, string token = null)
        {
            facebookIdentity = new Identity {
                IdentityProvider = this,
                Passport = new Passport {
                    UserId = userId,
                    UserName = username,
                    ProviderId = Id
                }
            };
            
            // Authentication parameters are attached only when a token is given, so without one
            // AuthenticationParams stays null.
            if(token != null)
            {
                facebookIdentity.AuthenticationParams = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"fb_token", token}
                };
            }

            return Unit.Default;
        }

        public void Authenticate(AuthenticationResultHandler resultHandler)
        {
            resultHandler(Maybe.Return(facebookIdentity));
        }
    }
}
