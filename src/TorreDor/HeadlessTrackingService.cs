/*
 * An ITrackingService that records nothing. It reports the player as a non-buyer, has null
 * persistent data, and returns null level data for every id.
 */
using System.Collections.Generic;
using Alsanor.Utils;

namespace TorreDor {
    public class HeadlessTrackingService : ITrackingService
    {
        public bool playerIsBuyer => false;
        public PersistentData<TrackingServiceData> persistentData => null;
        /// <summary>
        /// Only the setter is public, and nothing in this class reads the injected signal.
        /// </summary>
        public GatherAppTrackingDataSignal gatherAppTrackingData { private get; set; }

        public void Track(TrackingCall call)
        {
        }

        public void TrackEvent(string eventType, Dictionary<string, object> dict = null)
        {
        }

        public void TrackFacebookRequestsResponse(string type, string senderFbId, string requestId)
        {
        }

        /// <summary>
        /// Returns null for every id, so callers must handle a missing level entry.
        /// </summary>
        public TrackingServiceData.LevelData GetCurrentLevelDataByLevelId(string levelId)
        {
            return null;
        }
    }
}
