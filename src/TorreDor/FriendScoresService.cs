/*
 * Reads friends' saved data from the "userData" bucket of the SBS key-value store for a list of
 * Facebook ids. The core service is fetched in Awake and the store in Start through Initialize.
 * GetScores hands the result to its callback on the main thread, or passes null when not
 * authenticated or when the read fails.
 */
using System.Collections.Generic;
using Promises;
using UnityEngine;
using Alsanor.Services;
using Alsanor.Services.KeyValueStore;

// ReSharper disable once CheckNamespace
namespace TorreDor
{
    public class FriendScoresService : MonoBehaviour
    {
        private SbsCoreService _sbsCoreService;
        private SbsKeyValueStore _keyValueStore;

        private void Awake()
        {
            _sbsCoreService = GetComponent<SbsCoreService>();
        }

        private void Start()
        {
            Initialize();
        }

        /// <summary>
        /// Virtual so a subclass can supply another store; it runs from Start, so the store is
        /// unset before then.
        /// </summary>
        protected virtual void Initialize()
        {
            _keyValueStore = SBS.KeyValueStore;
        }

        public void GetScores(List<string> facebookIds, System.Action<List<SbsKeyValueStoreFbData>> callback)
        {
            if (SbsAuthenticated())
            {
                _keyValueStore.ReadFromBucketWithFacebookIdsAsync("userData", facebookIds)
                    .QueueOnMainThread(result => { callback(result); },
                        error =>
                        {
                            Log.Info("FRIENDS SCORE SERVICE : REQUEST FAILED WITH EXCEPTION " + error.Message);
                            callback(null);
                        });
            }
            else
            {
                callback(null);
            }
        }

        private bool SbsAuthenticated()
        {
            return _sbsCoreService != null && _sbsCoreService.state == AuthState.Authenticated;
        }
    }
}
