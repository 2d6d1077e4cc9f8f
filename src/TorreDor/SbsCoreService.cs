/*
 * Holds the SBS authentication state on a MonoBehaviour. Awake marks it not authenticated. Start
 * clears the request cache in safe mode and moves the next authentication time to just before the
 * current time. Reset clears the request cache and stored SBS credentials and returns to not
 * authenticated.
 */
using UnityEngine;
using Alsanor.Services.Identity;
using static Alsanor.Services.SBS;
using Alsanor.Lambda;
using TorreDor;

namespace TorreDor
{
    public class SbsCoreService : MonoBehaviour, ISbsCoreService
    {
        public AuthState state { get; private set; }

        private const float AUTHENTICAT_RETRY_INTERVALL = 10;
        private float _nextAuthenticate = float.MaxValue;
        private const float SYNC_USER_TIMEOUT = 30f;

        public SyncUserSignal syncUser { private get; set; }

        public FBLoginOKSignal fbLoginOKSignal { private get; set; }

        private void Awake()
        {
            state = AuthState.NotAuthenticated;
        }

        private void Start()
        {
            if (LoadingHandler.safeMode)
            {
                RequestCache.Clear();
            }
            // SBS authentication
            _nextAuthenticate = Time.time - 1f;
        }

        public void Reset()
        {
            RequestCache.Clear();
            Alsanor.Services.SBS.ClearCredentials();
            state = AuthState.NotAuthenticated;
        }
    }
}
