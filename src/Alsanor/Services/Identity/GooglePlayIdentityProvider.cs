/*
 * Authenticates the player through Google Play Games and turns the result into an Identity for the
 * handler. The constructor configures and activates the Play Games platform, and Authenticate
 * registers a callback that builds the Identity from Social.localUser on success. When a web
 * client id is initialized, a non-empty id token is required, and its absence yields Maybe.Return
 * of null. Without a web client id, the identity is created with a null token.
 */
using Alsanor.Lambda.Control.Monad;
using UnityEngine;
using GooglePlayGames.BasicApi;
using GooglePlayGames;
using System.Collections.Generic;

namespace Alsanor.Services.Identity
{
    /// <summary>
    /// Gets the google play identity info
    /// </summary>
    public class GooglePlayIdentityProvider : IIdentityProvider
    {
        /// <summary>
        /// Passed as the silent flag to PlayGamesPlatform.Instance.Authenticate; the constructor
        /// sets it to false.
        /// </summary>
        public bool Silent { get; set; }

        public GooglePlayIdentityProvider()
        {
            var builder = new PlayGamesClientConfiguration.Builder();
            var config = builder.Build();
            
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();
            Silent = false;
        }

        public void Authenticate(AuthenticationResultHandler resultHandler)
        {
            Debug.Log("GooglePlayIdentityProvider PlayGames calling authenticate");
            System.Action<bool> callback = (bool success) =>
            {
                Debug.Log("GooglePlayIdentityProvider PlayGames authenticate result " + success);

                if (success)
                {
                    Debug.Log("GooglePlayIdentityProvider PlayGames identity " + Social.localUser.id + " " + Social.localUser.userName);            

                    // With a web client id configured, the identity is accepted only together with
                    // a non-empty id token. A null or empty token reports Maybe.Return of null,
                    // the same as a failed sign-in.
                    if (GameInfo.WebClientIdInitialized())
                    {
                        var idToken = PlayGamesPlatform.Instance.GetIdToken();
                        if (!string.IsNullOrEmpty(idToken))
                        {
                            Debug.Log("PlayGamesPlatform.Instance.GetIdToken token returned");
                            var identity = Maybe.Return<Identity>(CreateIdentityWithToken(idToken));
                            resultHandler(identity);
                            return;
                        }
                        resultHandler(Maybe.Return<Identity>(null));
                    }
                    else
                    {
                        var identity = Maybe.Return<Identity>(CreateIdentityWithToken(null));
                        resultHandler(identity);
                        return;
                    }
                }
                else
                {
                    // anything else...
                    resultHandler(Maybe.Return<Identity>(null));
                }
            };                        

            PlayGamesPlatform.Instance.Authenticate(callback, Silent);
        }

        private Identity CreateIdentityWithToken(string idToken)
        {
            var passport = new Passport
            {
                UserId = Social.localUser.id,
                UserName = Social.localUser.userName,
                ProviderId = this.Id
            };
            // The token key is always present in AuthenticationParams and holds null when no web
            // client id was initialized.
            return new Identity
            {
                Passport = passport,
                IdentityProvider = this ,
                AuthenticationParams = new Dictionary<string, string>
                    {
                        { "token", idToken }
                    }
            };
        }

        public string Id => "google_play";
    }
}
