/*
 * Declares an analytics sink. Track takes a TrackingCall, and TrackEvent takes an event type plus
 * an optional dictionary that defaults to null, so callers may omit it. persistentData is a
 * get-only PersistentData<TrackingServiceData>. gatherAppTrackingData can only be set.
 */
using System.Collections.Generic;
using Alsanor.Utils;

namespace TorreDor
{
	public interface ITrackingService
	{
		GatherAppTrackingDataSignal gatherAppTrackingData { set; }
		bool playerIsBuyer { get; }

		PersistentData<TrackingServiceData> persistentData
		{
			get;
		}

		void Track (TrackingCall call);
		void TrackEvent(string eventType, Dictionary<string, object> dict = null);
    	void TrackFacebookRequestsResponse(string type, string senderFbId, string requestId);

        TrackingServiceData.LevelData GetCurrentLevelDataByLevelId(string levelId);
    }
}
