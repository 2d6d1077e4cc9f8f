using Alsanor.Lambda.Control.Monad;
using System.Collections.Generic;

namespace Alsanor.Services.Identity
{
    /// <summary>
    /// The base structure to work with Identity Provider and Identity Service
    /// </summary>
    public class Identity
    {
        /// <summary>
        /// An access token used to authenticate at the Game API.
        /// </summary>
        public string AuthToken;

        public Dictionary<string, string> AuthenticationParams;

        /// <summary>
        /// The provider of the identity.
        /// </summary>
        public IIdentityProvider IdentityProvider;

        /// <summary>
        /// The user account.
        /// </summary>
        public Passport Passport;

        /// <summary>
        /// The none identity.
        /// </summary>
        /// <returns><see cref="Identity"/>.</returns>
        public static Identity None()
        {
            return new Identity();
        }
    }
}
