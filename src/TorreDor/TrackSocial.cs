/*
 * Sends a SOCIAL tracking call carrying the injected social type along with user and level data.
 * The three short code constants are declared alongside the nested data class, which holds one
 * string.
 */
using Alsanor.DeviceInfo;
using TorreDor;

namespace TorreDor
{
    public class TrackSocial : TrackBase
    {
        public const string SHARE_LINK = "sl";
        public const string SHARE_PICTURE = "sp";
        public const string FB_INVITE = "fi";

        public class TrackSocialData
        {
            public string type;
        }

        [Inject]
        public TrackSocialData trackSlData { get; set; }

        public override void Execute()
        {
            TrackingCall call = new TrackingCall();
            call.id = TrackingCallId.SOCIAL;
            call.trackSocialData = trackSlData;

            FillUserData(call);
            FillLevelData(call);

            trackingService.Track(call);
        }
    }
}
