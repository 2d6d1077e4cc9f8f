/*
 * Fetches friends' saved game data through FriendScoresService at a fixed interval and applies it
 * to the matching FacebookUser objects. Polling is armed by each onBasicDataUpdate from
 * FacebookBasicDataSubService, which zeroes the schedule so scores are requested right after every
 * basic-data refresh, and it stops on logout. The callback updates users found in the shared users
 * dictionary and raises onFriendScoresUpdate only when some user's maxLevelIndex changed.
 */
using System;
using System.Collections.Generic;
using Alsanor.Services.KeyValueStore;

// ReSharper disable once CheckNamespace
namespace TorreDor
{
    public class FacebookFriendScoresSubService : FacebookSubService
    {
        /// <summary>
        /// Delay between score requests, in the units of the time passed to Update.
        /// </summary>
        private const float PULL_FRIEND_SCORES_INTERVALL = 300f;
        private readonly FriendScoresService _friendScoresService;

        private float _nextPullFriendScores;
        private bool _active;

        public FacebookFriendScoresSubService(FacebookService facebookService,
            FacebookBasicDataSubService facebookBasicDataService, FriendScoresService friendScoresService) : base(
            facebookService)
        {
            _friendScoresService = friendScoresService;

            facebookBasicDataService.onBasicDataUpdate += () =>
            {
                _active = true;
                _nextPullFriendScores = 0;
            };

            _facebookService.onLogout += () => { _active = false; };
        }

        public event Action onFriendScoresUpdate = () => { };

        public override void Update(float time)
        {
            if (_active && time > _nextPullFriendScores)
            {
                // With no listed users nothing is requested, but the next check is still
                // scheduled.
                if (_facebookService.usersPlayingGame.Count > 0)
                {
                    Log.Info("FACEBOOK : REQUESTING FRIENDS SCORES");
                    _friendScoresService.GetScores(GetIdsOfFriendsPlayingGame(), OnGetFriendsScoresComplete);
                }

                _nextPullFriendScores = time + PULL_FRIEND_SCORES_INTERVALL;
            }
        }

        /// <summary>
        /// Includes the local player's own id whenever myself is in usersPlayingGame, where
        /// FacebookBasicDataSubService places it.
        /// </summary>
        private List<string> GetIdsOfFriendsPlayingGame()
        {
            List<string> friendIds = new List<string>();

            for (int i = 0, n = _facebookService.usersPlayingGame.Count; i < n; i++)
            {
                FacebookUser user = _facebookService.usersPlayingGame[i];
                friendIds.Add(user.facebookId);
            }

            return friendIds;
        }

        private void OnGetFriendsScoresComplete(List<SbsKeyValueStoreFbData> friendScoresData)
        {
            // FriendScoresService passes null when it is not authenticated or when the read fails.
            if (friendScoresData == null)
            {
                Log.Info("FACEBOOK : No new scores from friends");
                return;
            }

            bool triggerUpdate = false;

            Log.Info("FACEBOOK : Received scores for " + friendScoresData.Count + " friends");
            for (int i = 0; i < friendScoresData.Count; i++)
            {
                var data = friendScoresData[i];
                FacebookUser user;
                // Data for ids that are not in the users dictionary is ignored.
                if (_facebookService.users.TryGetValue(data.fb_id, out user))
                {
                    var oldMaxLevelIndex = user.maxLevelIndex;
                    // A parse failure for one friend, including a null data.data, is logged and
                    // the loop moves on to the remaining entries.
                    try
                    {
                        user.UpdateNetwork(data.data.Dictionary);

                        // Only a change of maxLevelIndex counts; other fields updated by
                        // UpdateNetwork do not raise the event.
                        if (user.maxLevelIndex != oldMaxLevelIndex)
                        {
                            triggerUpdate = true;
                        }
                    }
                    catch (Exception e)
                    {
                        if (data.data != null)
                        {
                            Log.Info("FACEBOOK : FRIENDS SCORE DATA = " + data.data.Data);
                        }

                        Log.Warning("FACEBOOK : FAILED TO PARSE FRIENDS SCORE DATA " + e);
                    }
                }
            }

            if (triggerUpdate)
            {
                onFriendScoresUpdate();
            }
        }
    }
}
