/*
 * Identity provider that has no id and always answers an authentication request with no identity.
 */
using calmefen;
using UnityEngine;
using Alsanor.Lambda.Control.Monad;
using Alsanor.Services.Identity;

namespace TorreDor
{
    public class NoPrimaryIdentityProvider : IIdentityProvider
    {
        public string Id
        {
            get { return null; }
        }

        public void Authenticate(AuthenticationResultHandler resultHandler)
        {
            resultHandler(Maybe.Nothing<Identity>());
        }
    }
}
