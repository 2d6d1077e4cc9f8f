/*
 * Holds a social player's id, name and flags, plus a timestamp for each request type.
 * SetRequestTimer stores the current Time.EpochTime() value for a request type and GetRequestTimer
 * reads it back.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public class FacebookUser : UserBase, IFacebookUser
    {
        public string facebookId
        {
            get;
            set;
        }

        public string name
        {
            get;
            set;
        }

        public bool isPlayingGame
        {
            get;
            set;
        }

        public bool isLocalPlayer
        {
            get;
            set;
        }

        public Dictionary<string, int> requestTimers
        {
            get;
            set;
        }

        public string imageId
        {
            get
            {
                // A null facebookId still yields "fb", since string concatenation treats null as
                // empty.
                return "fb" + facebookId;
            }
        }

        public FacebookUser()
        {
            requestTimers = new Dictionary<string, int>();
        }

        public FacebookUser(string facebookId)
        {
            this.facebookId = facebookId;
            requestTimers = new Dictionary<string, int>();
        }

        public void SetRequestTimer(string requestType)
        {
            requestTimers[requestType] = Alsanor.ThreadSafe.Time.EpochTime();
        }

        public int GetRequestTimer(string requestType)
        {
            // A request type that was never stamped returns 0, the default that TryGetValue leaves
            // in the out value.
            int value;
            requestTimers.TryGetValue(requestType, out value);
            return value;
        }
    }
}
