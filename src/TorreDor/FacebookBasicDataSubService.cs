/*
 * Polls the Facebook Graph API for the logged-in player and their friends, and rebuilds the shared
 * player lists held on FacebookService. Login arms the poll and zeroes the next pull time, so the
 * first Update afterwards sends a request at once; logout stops polling. Update sends the request
 * and schedules the next one, and the callback replaces myself, refills usersPlayingGame and
 * raises onBasicDataUpdate. A failed response moves the next attempt forward to a short retry
 * instead of the full interval. FacebookUser objects are reused through the shared users
 * dictionary, so any other state already on them survives each refresh.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;

// ReSharper disable once CheckNamespace
namespace TorreDor
{
    public class FacebookBasicDataSubService : FacebookSubService
    {
        /// <summary>
        /// Delay between successful pulls, in the units of the currentTime passed to Update; after
        /// a failure the wait is shortened to 600 of the same units.
        /// </summary>
        private const float PULL_BASIC_DATA_INTERVALL = 36000f;
        /// <summary>
        /// Limits the friends added to usersPlayingGame; the check uses &lt;= before each add, so
        /// the list can hold myself plus 40 friends, 41 entries in all.
        /// </summary>
        private const int FRIENDS_CAP = 40;
        private bool _active;

        private float _nextPullBasicData;
        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check;
        /// FacebookFriendScoresSubService subscribes to it to start its own polling.
        /// </summary>
        public event System.Action onBasicDataUpdate = () => { };

        public FacebookBasicDataSubService(FacebookService facebookService) : base(facebookService)
        {
            _facebookService.onLogin += () =>
            {
                _active = true;
                // Zero means the next Update with a positive time pulls straight away.
                _nextPullBasicData = 0;
            };

            _facebookService.onLogout += () => { _active = false; };
        }

        public override void Update(float currentTime)
        {
            if (_active && currentTime > _nextPullBasicData)
            {
                FB.API("/me?fields=id,first_name,devices,friends.fields(first_name,id,devices)", HttpMethod.GET,
                    GetBasicDataCallback);

                // Cleared when the request is sent, not when its answer arrives, so these stay
                // empty until something refills them.
                _facebookService.friendsNotPlaying.Clear();
                _facebookService.invitableFriendsAmount = 0;
                _nextPullBasicData = currentTime + PULL_BASIC_DATA_INTERVALL;
            }
        }

        private void GetBasicDataCallback(IGraphResult result)
        {
            if (result.Error != null)
            {
                Log.Warning("Failed to retrieve basic Facebook data");
                // Update already set the schedule to request time plus the interval; subtracting
                // the interval and adding 600 retries 600 after the request. Example: a request at
                // 100 sets 36100, and a failure turns that into 700.
                _nextPullBasicData = _nextPullBasicData - PULL_BASIC_DATA_INTERVALL + 600.0f;
                return;
            }


            int oldFriendsAmount = _facebookService.usersPlayingGame.Count;
            // Cleared before the response is checked, so if it lacks friends.data the list stays
            // empty and no update event fires.
            _facebookService.usersPlayingGame.Clear();

            // Get the JSON Response from the API call
            var dict = result.ResultDictionary;
            // Get Friend Data From the Response
            object friendData;
            object friendResults;
            if (dict.TryGetValue("friends", out friendData) &&
                ((IDictionary<string, object>) friendData).TryGetValue("data", out friendResults))
            {
                // Extract the Friend'ss Details
                var friends = (IList<object>) friendResults;
                // Counts every returned entry, including those skipped below for missing fields or
                // because the cap was reached.
                _facebookService.friendsPlayingAmount = friends.Count;

                // A fresh object replaces the previous self entry on every successful pull, and it
                // is placed first in usersPlayingGame.
                _facebookService.myself = new FacebookUser(FacebookService.GetUserID());
                _facebookService.myself.isPlayingGame = true;
                _facebookService.myself.isLocalPlayer = true;
                _facebookService.users[FacebookService.GetUserID()] = _facebookService.myself;
                object name;
                if (dict.TryGetValue("first_name", out name))
                {
                    _facebookService.myself.name = (string) name;
                }

                _facebookService.usersPlayingGame.Add(_facebookService.myself);

                for (int i = 0; i < friends.Count; i++)
                {
                    var friendEntry = (IDictionary<string, object>) friends[i];
                    object userID;
                    // Entries missing id or first_name are skipped; the name variable is reused
                    // from the self lookup above.
                    if (friendEntry.TryGetValue("id", out userID) && friendEntry.TryGetValue("first_name", out name))
                    {
                        string key = (string) userID;
                        FacebookUser user;
                        if (!_facebookService.users.TryGetValue(key, out user))
                        {
                            user = new FacebookUser(key);
                            _facebookService.users[key] = user;
                        }

                        user.name = (string) name;
                        user.isPlayingGame = true;

                        // Entries past the cap still get their name and isPlayingGame set in
                        // users; they are only left out of this list.
                        if (_facebookService.usersPlayingGame.Count <= FRIENDS_CAP && user != _facebookService.myself)
                            _facebookService.usersPlayingGame.Add(user);
                    }
                }

                Log.Info("FACEBOOK : FRIENDS PLAYING GAME = " + _facebookService.usersPlayingGame.Count + " (BEFORE: " +
                         oldFriendsAmount + ")");

                onBasicDataUpdate();
            }
        }

        /// <summary>
        /// Parses the raw response as a JSON array of friend objects and rebuilds friendsNotPlaying
        /// from the entries that have id and first_name, marking those users as not playing. A
        /// failure applies the same 600 retry adjustment as the basic-data callback.
        /// </summary>
        private void GetInviteableFriendsCallback(IGraphResult result)
        {
            if (result.Error != null)
            {
                Log.Info("Failed to retrieve invitable friends Facebook data");
                _nextPullBasicData = _nextPullBasicData - PULL_BASIC_DATA_INTERVALL + 600.0f;
                return;
            }

            _facebookService.friendsNotPlaying.Clear();

            object userID, userName;
            var friends = (IList<object>) Json.Deserialize(result.RawResult);
            var oldFriendsAmount = _facebookService.invitableFriendsAmount;
            _facebookService.invitableFriendsAmount = friends.Count;
            Log.Info("FACEBOOK : INVITABLE FRIENDS = " + _facebookService.invitableFriendsAmount + " (BEFORE: " +
                     oldFriendsAmount + ")");
            for (int i = 0; i < friends.Count; i++)
            {
                var friendEntry = (IDictionary<string, object>) friends[i];
                if (friendEntry.TryGetValue("id", out userID) && friendEntry.TryGetValue("first_name", out userName))
                {
                    string key = (string) userID;
                    FacebookUser user;
                    if (!_facebookService.users.TryGetValue(key, out user))
                    {
                        user = new FacebookUser(key);
                        _facebookService.users[key] = user;
                    }

                    user.name = (string) userName;
                    user.isPlayingGame = false;
                    _facebookService.friendsNotPlaying.Add(user);
                }
            }

            onBasicDataUpdate();
        }
    }
}
