/*
 * Tracks whether the player is signed in and drives identity validation through IdentityService,
 * with Google Play as the primary provider and Facebook as a secondary one. Validation starts from
 * SignIn, UpdateLogin, ForceValidateIdentities or AssociateFacebookId; _state Busy blocks
 * overlapping runs, and the identity service answers through HandleIdentityCallback with either a
 * result or a conflict. Both branches dispatch to the main thread to set _state back to Idle and
 * the lifecycle mode back to Unity. A small record persisted to disk (rejection flag, last login,
 * deny count, login count) survives restarts and sets the starting loginState and whether
 * automatic sign-in is silent.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames;
using Promises;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Alsanor.Foundation.Json;
using Alsanor.Lambda.Control.Monad;
using Alsanor.Lambda.Data;
using Alsanor.Services.Core.Storage;
using Alsanor.Services.Identity;
using Alsanor.Services.KeyValueStore;
using Services = Alsanor.Services;
using static Alsanor.ThreadSafe.Unity3D;
using Alsanor.Utils;

#endregion

namespace TorreDor
{
    [RequireComponent(typeof(SbsCoreService))]
    [RequireComponent(typeof(UserDataService))]
    [RequireComponent(typeof(LifeCycleService))]
    [RequireComponent(typeof(FacebookService))]
    [RequireComponent(typeof(TrackingService))]
    public class SocialIdentityService : MonoBehaviour, ISocialIdentityService
    {
        /// <summary>
        /// Persisted between sessions through PersistentData under PERSISTENT_DATA_FILENAME in the
        /// persistent data path.
        /// </summary>
        private class SocialIdentityServiceData
        {
            /// <summary>
            /// Set when a forced validation ends unverified or with login failure; from then on
            /// ShouldForceValidate returns false, so automatic sign-ins run silent. Nothing in this
            /// class clears it.
            /// </summary>
            public bool loginRejected { get; set; }

            /// <summary>
            /// Mirrors loginState after every SetLoginStatus and SignOut, and is read back in
            /// Awake.
            /// </summary>
            public bool lastLogin { get; set; }

            /// <summary>
            /// Raised by SaveDenyLogin; IsDenyLogin turns true once it reaches 2.
            /// </summary>
            public int denyLoginTime { get; set; }
            
            /// <summary>
            /// Raised every time ValidateIdentities actually starts, silent or forced.
            /// </summary>
            public int loginCount { get; set; }
        }

        public enum LoginState
        {
            None,
            LoggedIn,
            LoggedOut
        }

        public enum ServiceState
        {
            None,
            Idle,
            Busy,
        }

        private const int FETCH_CONFLICT_DATA_TIMEOUT = 30;
        /// <summary>
        /// Interval UpdateLogin waits between automatic checks; the first wait is the shorter 10
        /// set in Awake.
        /// </summary>
        private const float LOGIN_CHECK_DELAY = 36.5f;
        private const string PERSISTENT_DATA_FILENAME = "socialIdentyServicePersistentData";

        private GooglePlayIdentityProvider   _googlePlayIdentityProvider;
        private IIdentityProvider _primaryIdentityProvider;
        private FacebookIdentityProvider _facebookIdentityProvider;
        private IdentityService              _identityService;
        private SbsCoreService               _coreService;
        private UserDataService              _userDataService;
        private LifeCycleService             _lifeCycleService;
        private FacebookService              _facebookService;
        private TrackingService              _trackingService;
        /// <summary>
        /// Starts as None, so AssociateFacebookId does not trigger validation until a first
        /// validation has finished and set Idle.
        /// </summary>
        private ServiceState                 _state;
        private IdentityConflict             _identityConflict;
        /// <summary>
        /// Remembers whether the running validation was forced, so the completion handler knows
        /// whether a failure should be persisted as a rejection.
        /// </summary>
        private bool                         _currentValidationForced;
        private float                        _loginCheckDelay;

        private PersistentData<SocialIdentityServiceData> _persistentData;

        /// <summary>
        /// SignIn and UpdateLogin do nothing unless this is true; ForceValidateIdentities and
        /// AssociateFacebookId do not check it.
        /// </summary>
        public bool active { get; set; }

        public LoginState loginState { get; private set; }

        public Action<LoginState> loginStatusChanged = loginState =>
        {
        };
        
        public Action identityVerifiedFirstTime { get; set; }

        /// <summary>
        /// Setter-only callback that receives the remote User built by FetchIdConflictData.
        /// </summary>
        public Action<IUser> idConflictDataAvailable { private get; set; }

        /// <summary>
        /// Called with every validation result on the main thread before the login state is
        /// updated.
        /// </summary>
        public Action<IdentityResult> conflictResolutionComplete { private get; set; }

        private void Awake()
        {
            _userDataService   = GetComponent<UserDataService>();
            _lifeCycleService  = GetComponent<LifeCycleService>();
            _coreService       = GetComponent<SbsCoreService>();
            _facebookService   = GetComponent<FacebookService>();
            _trackingService   = GetComponent<TrackingService>();

            _state = ServiceState.None;

            var persistentDataPath = Path.Combine(Paths.PersistentDataPath, PERSISTENT_DATA_FILENAME);
            _persistentData = new PersistentData<SocialIdentityServiceData>(persistentDataPath);
            _persistentData.Load();

            // Restores the last session's login state from disk without contacting any provider.
            loginState = _persistentData.data.lastLogin ? LoginState.LoggedIn : LoginState.LoggedOut;
            Log.Info("SOCIAL ID SERVICE: Last login state -> " + loginState + "  Login Rejected -> " + _persistentData.data.loginRejected);
            _googlePlayIdentityProvider = new GooglePlayIdentityProvider();
            _primaryIdentityProvider    = _googlePlayIdentityProvider;
            _facebookIdentityProvider   = new FacebookIdentityProvider();

            Alsanor.ThreadSafe.Unity3D.Init();

            // Every validation result or conflict from this service comes back through
            // HandleIdentityCallback.
            _identityService = new IdentityService(
                Services.SBS.IdentityServiceIntegration,
                new PrimaryIdentityProvider(_primaryIdentityProvider),
                new List<IIdentityProvider>
                {
                    _facebookIdentityProvider
                },
                HandleIdentityCallback,
                Paths.ApplicationDataPath);


            // The first automatic check happens after 10 seconds of accumulated deltaTime rather
            // than the full LOGIN_CHECK_DELAY.
            _loginCheckDelay = 10.0f;
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }

        private void OnFacebookLoginStatusChanged()
        {
            ForceValidateIdentities();
        }

        // Added for convenience. Do not call this outside of merge popup.
        public void FetchIdConflictData(string sbsUserId)
        {
            // Reads another user's "userData" bucket; if no idConflictDataAvailable is set the
            // result is dropped, and a parse failure or request error is only logged, with no
            // callback.
            Services.SBS.KeyValueStore.ReadFromBucketAsync("userData", sbsUserId, FETCH_CONFLICT_DATA_TIMEOUT)
                       .QueueOnMainThread(
                           result =>
                           {
                               if (idConflictDataAvailable != null)
                               {
                                   try
                                   {
                                       User user = new User();

                                       user.UpdateData(JSON.Deserialize(result.Data.Data));
                                       idConflictDataAvailable(user);
                                   }
                                   catch (Exception ex)
                                   {
                                       Log.Error("SOCIAL ID SERVICE : ERROR WHILE PARSING REMOTE USER DATA DURING MERGE  " + sbsUserId);
                                   }
                               }
                           },
                           error =>
                           {
                               Log.Error("SOCIAL ID SERVICE : FAILED TO RETRIEVE REMOTE USER DATA DURING MERGE  " + sbsUserId);
                           });
        }


        /// <summary>
        /// The Facebook user is stored on the provider either way, but validation is rerun at once
        /// only when Idle; while Busy or None the new id waits for a later validation.
        /// </summary>
        public void AssociateFacebookId(string id, string userName)
        {
            _facebookIdentityProvider.setFacebookUser(id, userName);

            if (_state == ServiceState.Idle)
            {
                ValidateIdentities(true);
            }
        }

        /// <summary>
        /// Skips the active and authentication checks, though ValidateIdentities still returns
        /// early if a run is Busy.
        /// </summary>
        public void ForceValidateIdentities()
        {
            ValidateIdentities(true);
        }

        /// <summary>
        /// Forced (visible) validation unless a forced attempt has been rejected before, in which
        /// case it runs silent.
        /// </summary>
        public void SignIn()
        {
            if (CanValidateIds() && _state != ServiceState.Busy && loginState != LoginState.LoggedIn)
            {
                ValidateIdentities(ShouldForceValidate());
            }
        }

        public bool IsLoggedIn()
        {
            if (loginState != LoginState.LoggedIn)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Signs out of Play Games, clears the tracking social id and persists the logged-out
        /// state; the identity service itself is not called.
        /// </summary>
        public void SignOut()
        {
            Log.Info("SOCIAL ID SERVICE : SIGNING OUT ...");
            PlayGamesPlatform.Instance.SignOut();
            _trackingService.socialId = string.Empty;
            loginState                = LoginState.LoggedOut;
            _persistentData.data.lastLogin = false;
            _persistentData.Write();
            BroadcastLoginStatus();
        }

        public void SaveDenyLogin()
        {
            if (_persistentData != null)
            {
                _persistentData.data.denyLoginTime++;
                _persistentData.Write();
            }
        }

        /// <summary>
        /// Returns false when no persistent data exists.
        /// </summary>
        public bool IsDenyLogin()
        {
            if (_persistentData != null)
            {
                if (_persistentData.data.denyLoginTime >= 2)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// True while loginCount is 0 or below, and also when no persistent data exists.
        /// </summary>
        public bool IsFirstLogIn()
        {
            if (_persistentData != null)
            {
                if (_persistentData.data.loginCount <= 0)
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        public void UpdateLoginCount()
        {
            if (_persistentData != null)
            {
                _persistentData.data.loginCount++;
                _persistentData.Write();
            }
        }

        /// <summary>
        /// Countdown driven by deltaTime: e.g. with 0.01 left and a 0.02 step it drops to -0.01 and
        /// returns, and the next call resets it to 36.5 and attempts a sign-in.
        /// </summary>
        private void UpdateLogin(float deltaTime)
        {
            if (_loginCheckDelay > 0.0f)
            {
                _loginCheckDelay -= deltaTime;
                return;
            }

            _loginCheckDelay = LOGIN_CHECK_DELAY;

            if (CanValidateIds() && _state != ServiceState.Busy && loginState != LoginState.LoggedIn)
            {
                ValidateIdentities(ShouldForceValidate());
            }
        }

        private bool CanValidateIds()
        {
            return active && _coreService.state == AuthState.Authenticated;
        }

        private bool ShouldForceValidate()
        {
            return !_persistentData.data.loginRejected;
        }

        private void OnApplicationPause(bool paused)
        {
        }

        /// <summary>
        /// Silent is the inverse of forced, and _state turns Busy before the identity service is
        /// called, so a second call while running returns at the early check.
        /// </summary>
        private void ValidateIdentities(bool forced)
        {
            Log.Info("SOCIAL ID SERVICE: VALIDATING IDS" + (forced ? " (FORCED)" : ""));

            if (_state == ServiceState.Busy)
            {
                return;
            }

            _googlePlayIdentityProvider.Silent = !forced;
            _state                             = ServiceState.Busy;
            _lifeCycleService.mode             = LifeCycleService.Mode.Native;
            _currentValidationForced           = forced;
            _identityService.ValidateIdentities();

            UpdateLoginCount();
        }

        /// <summary>
        /// The left side carries a finished result, the right side a conflict.
        /// </summary>
        private void HandleIdentityCallback(Either<IdentityResult, IdentityConflict> identityCallback)
        {
            identityCallback.From(
                result => ContinueWithProgramInitialization(result),
                conflict => ResolveConflicts(conflict)
            );
        }

        /// <summary>
        /// Stores the conflict and returns the service to Idle on the main thread without changing
        /// loginState or calling conflictResolutionComplete.
        /// </summary>
        private Unit ResolveConflicts(IdentityConflict conflict)
        {
            Log.Info("SOCIAL ID SERVICE: SHOULD RESOLVE CONFLICTS " + conflict.ConflictType);

            _identityConflict = conflict;

            MainThreadDispatcher.Dispatch(() =>
            {
                _state                 = ServiceState.Idle;
                _lifeCycleService.mode = LifeCycleService.Mode.Unity;
            });

            return Unit.Default;
        }

        /// <summary>
        /// Silent is reset at once on the calling thread, and the remaining bookkeeping is
        /// dispatched to the main thread.
        /// </summary>
        private Unit ContinueWithProgramInitialization(IdentityResult result)
        {
            _googlePlayIdentityProvider.Silent = true;

            MainThreadDispatcher.Dispatch(() =>
            {
                string id = UnityEngine.Social.localUser.id;
                Log.InfoFormat("SOCIAL ID SERVICE: VALIDATION FINISHED WITH RESULT {0} AND ID >{1}<", result, id);
                // Only a non-empty social id replaces the tracking id; an empty one keeps the
                // previous value.
                if (!string.IsNullOrEmpty(id))
                {
                    _trackingService.socialId = id;
                }

                if (conflictResolutionComplete != null)
                {
                    conflictResolutionComplete(result);
                }

                // Only forced attempts that end unverified or with login failure persist a
                // rejection; NotAuthenticated or a silent failure does not.
                if (_currentValidationForced)
                {
                    if (result == IdentityResult.IdentityUnverified || result == IdentityResult.IdentityLoginFailed)
                    {
                        Log.Info("SOCIAL ID SERVICE: LOGIN REJECTED -> PERSIST");
                        _persistentData.data.loginRejected = true;
                        _persistentData.Write();
                    }
                }

                SetLoginStatus(result);

                _currentValidationForced = false;
                _state                   = ServiceState.Idle;
                _lifeCycleService.mode   = LifeCycleService.Mode.Unity;
            });

            return Unit.Default;
        }

        /// <summary>
        /// Results not listed in the switch leave loginState as it was, yet lastLogin is still
        /// written from it; IdentityConflict counts as logged in.
        /// </summary>
        private void SetLoginStatus(IdentityResult result)
        {
            switch (result)
            {
                case IdentityResult.IdentityLoginFailed:
                case IdentityResult.IdentityUnverified:
                case IdentityResult.NotAuthenticated:
                {
                    loginState = LoginState.LoggedOut;
                    break;
                }
                case IdentityResult.IdentityVerified:
                case IdentityResult.IdentityVerifiedFirstTime:
                case IdentityResult.IdentityChanged:
                case IdentityResult.IdentityConflict:
                {
                    loginState = LoginState.LoggedIn;
                    break;
                }
            }

            Log.InfoFormat("SOCIAL ID SERVICE: RESULT = {0} -> STATE = {1}", result, loginState);

            _persistentData.data.lastLogin = loginState == LoginState.LoggedIn;
            _persistentData.Write();

            BroadcastLoginStatus();

            // Runs after the new status has been persisted and broadcast.
            if (result == IdentityResult.IdentityVerifiedFirstTime)
            {
                if (identityVerifiedFirstTime != null)
                {
                    identityVerifiedFirstTime();
                }
            }
        }


        private void BroadcastLoginStatus()
        {
        }
    }
}
