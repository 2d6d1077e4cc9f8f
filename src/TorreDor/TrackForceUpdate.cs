/*
 * Sends a Force_Update tracking call carrying the injected channel_id, version and mini_version
 * values along with user and level data. The nested data class only holds these three strings.
 */
using Alsanor.DeviceInfo;
using TorreDor;

namespace TorreDor
{
    public class TrackForceUpdate : TrackBase
    {
        public class TrackForceUpdateData
        {
            public string channel_id;
            public string version;
            public string mini_version;
        }


        [Inject]
        public TrackForceUpdateData trackForceUpdateData { get; set; }

        public override void Execute()
        {
            TrackingCall call = new TrackingCall();
            call.id = TrackingCallId.Force_Update;
            call.trackForceUpdateData = trackForceUpdateData;

            FillUserData(call);
            FillLevelData(call);
            trackingService.Track(call);
        }
    }
}
