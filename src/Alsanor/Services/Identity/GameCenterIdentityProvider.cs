using Alsanor.Lambda.Control.Monad;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

namespace Alsanor.Services.Identity
{
    /// <summary>
    /// Gets the game center identity info
    /// </summary>
    public class GameCenterIdentityProvider : IIdentityProvider
    {
        private static AuthenticationContext context;

        public void Authenticate(AuthenticationResultHandler resultHandler)
        {
            Debug.Log("GameCenterIdentityProvider GameCenter calling authenticate");
            
            Identity identity = null;
            
            Social.localUser.Authenticate(success => {
                Debug.Log("GameCenterIdentityProvider GameCenter authenticate result " + success);

                if (success)
                {
                    identity = new Identity {
                        Passport = new Passport {
                            UserId = Social.localUser.id,
                            UserName = Social.localUser.userName,
                            ProviderId = this.Id
                        },
                        IdentityProvider = this
                    };

                    Debug.Log("GameCenterIdentityProvider GameCenter identity " + Social.localUser.id + " " + Social.localUser.userName);

                    resultHandler(Maybe.Just(identity));
                }
                else
                {
                    // anything else...
                   resultHandler(Maybe.Return<Identity>(identity));
                }
            });
        }
        
        public string Id => "game_center";
    }
    
    class AuthenticationContext
    {
        public Identity Identity;
        public AuthenticationResultHandler ResultHandler;
    }

    /// <summary>
    /// Use this attribute to annotate a static method being called from a plugin implemented in another language.
    /// Internally, this attribute allows IL2CPP to create methods that can be used to call the
    /// annotated method from a separate language.
    ///
    /// https://docs.unity3d.com/2017.4/Documentation/ScriptReference/AOT.MonoPInvokeCallbackAttribute.html
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        // Typically there is only one instance of this type. The parameter is only here to 
        // work around a limitation in the implementation of PInvoke methods for IL2CPP, 
        // which dereferences the type passed in to this constructor.
        public MonoPInvokeCallbackAttribute(Type t) { }
    }

    public struct GameCenterVerificationData
    {
        public string publicKeyUrl;
        public string signature;
        public string salt;
        public ulong timestamp;
        public string playerId;

        public override string ToString()
        {
            return string.Format(
                "GameCenterVerificationData - publicKeyUrl: {0} ; signature: {1} ; salt: {2} timestamp: {3} ; playerId: {4}",
                publicKeyUrl, signature, salt, timestamp, playerId);
        }

        /**
         *  The ordering of these fields is IMPORTANT as it matches the order that Apple requires for validation
         *  https://developer.apple.com/library/content/documentation/Cocoa/Conceptual/GameKit_Guide/Authentication/Authentication.html#//apple_ref/doc/uid/TP40012240-CH7-SW22
         */
        public string[] ToArray()
        {
            return new string[]
            {
                Uri.EscapeDataString(playerId),
                Uri.EscapeDataString(publicKeyUrl),
                timestamp.ToString(),
                Uri.EscapeDataString(salt),
                Uri.EscapeDataString(signature)
            };

        }
    }

}
