/*
 * Builds the recipient list for a request type and sends requests to it through
 * FacebookRequestSubService. Each user carries a request timer per type. GetUserList keeps the
 * users whose last request of that type is older than the block duration, mixes players in among
 * non-players and caps the result. SendRequests stamps the timers of the chosen ids before
 * sending, so those users drop out of later lists.
 */
using System.Collections.Generic;
using Alsanor.ThreadSafe;

// ReSharper disable once CheckNamespace
namespace TorreDor
{
    public class FacebookMFSSubService : FacebookSubService
    {
        /// <summary>
        /// Up to 5 players go into each batch, and batches start 30 entries apart, that is 5 plus
        /// 25 others.
        /// </summary>
        private const int AMOUNT_USER_PLAYING_GAME = 5;
        private const int AMOUNT_OTHER_USERS = 25;
        /// <summary>
        /// Hard cap on the length of the returned list.
        /// </summary>
        private const int AMOUNT_USERS_TOTAL = 100;

        
        private const int REQUEST_TIMER_ASK_FOR_LIVES = 6 * 3600;
        private readonly FacebookRequestSubService _requestService;

        public FacebookMFSSubService(FacebookService facebookService, FacebookRequestSubService requestService) :
            base(facebookService)
        {
            _requestService = requestService;
        }

        public override void Update(float currentTime)
        {
        }

        public IList<FacebookUser> GetUserList(string requestType, int requestBlockDuration,
            bool includeUsersPlayingGame = true)
        {
            int timeNow = Time.EpochTime();

            List<FacebookUser> users = new List<FacebookUser>(_facebookService.friendsNotPlaying);

            // Keeps users whose last request of this type plus requestBlockDuration lies before
            // now, as given by Time.EpochTime.
            users = users.FindAll(user => user.GetRequestTimer(requestType) + requestBlockDuration < timeNow);

            if (includeUsersPlayingGame)
            {
                List<FacebookUser> usersPlayingGameCopy = new List<FacebookUser>(_facebookService.usersPlayingGame);
                // myself is removed here and again by the isLocalPlayer filter, so the local
                // player is left out by both checks.
                usersPlayingGameCopy.Remove(_facebookService.myself);
                
                usersPlayingGameCopy = usersPlayingGameCopy.FindAll(user =>
                    user.GetRequestTimer(requestType) + requestBlockDuration < timeNow && !user.isLocalPlayer);
                int insertPosition = 0;
                // Example: 40 non-players and 12 players. Five go in at 0 (45 entries) and the
                // position becomes 30; five go in at 30 (50 entries), and 60 clamps to 49; the
                // last two go in at 49, ahead of the final entry, for 52.
                while (usersPlayingGameCopy.Count > 0)
                {
                    int insertCount = AMOUNT_USER_PLAYING_GAME < usersPlayingGameCopy.Count
                        ? AMOUNT_USER_PLAYING_GAME
                        : usersPlayingGameCopy.Count;
                    users.InsertRange(insertPosition, usersPlayingGameCopy.GetRange(0, insertCount));
                    insertPosition += AMOUNT_OTHER_USERS + AMOUNT_USER_PLAYING_GAME;
                    // Clamping to the last index keeps InsertRange in range; when there are no
                    // non-players at all, each later batch lands before the last entry.
                    insertPosition = insertPosition < users.Count ? insertPosition : users.Count - 1;

                    usersPlayingGameCopy.RemoveRange(0, insertCount);
                }
            }

            // Longer lists are cut to the first 100, so trailing entries, which can include later
            // player batches, are dropped.
            if (users.Count >= AMOUNT_USERS_TOTAL)
                users = users.GetRange(0, AMOUNT_USERS_TOTAL);

            Log.Info("MFS : FOUND " + users.Count + " AVAILABLE USER FOR REQUEST TYPE " + requestType);
            return users;
        }

        public void SendRequests(string requestType, List<string> ids, string title, string message,
            Dictionary<string, object> parameter = null)
        {
            Log.Info("MFS : SENDING " + ids.Count + " REQUESTS FOR REQUEST TYPE " + requestType);

            foreach (var id in ids)
            {
                // Ids not found in users get no timer but are still sent.
                if (_facebookService.users.ContainsKey(id))
                {
                    _facebookService.users[id].SetRequestTimer(requestType);
                }
            }

            IDictionary<string, object> payload = new Dictionary<string, object>();
            // Set first, so a "type" key in parameter overwrites it.
            payload["type"] = requestType;

            if (parameter != null)
            {
                foreach (KeyValuePair<string, object> param in parameter)
                {
                    payload[param.Key] = param.Value;
                }
            }

            _requestService.EnqueueAppRequest(requestType, ids.ToArray(), title, message, payload);
            // Flush sends every cached request, including any enqueued earlier and not yet
            // flushed.
            _requestService.Flush();
            _facebookService.SavePersistentData();
        }
    }
}
