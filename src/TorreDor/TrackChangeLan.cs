/*
 * Sends a Change_Lang tracking call carrying the injected frm and to values along with the user
 * and level data from TrackBase. The nested class only holds those two strings.
 */
using Pitaya.Services;
using Alsanor.DeviceInfo;
using TorreDor;

namespace TorreDor
{
    public class TrackChangeLan : TrackBase
    {
        public class TrackChangLangData
        {
            public string frm;
            public string to;
        }

        [Inject]
        public TrackChangLangData trackData { get; set; }

        public override void Execute()
        {
            TrackingCall call = new TrackingCall();
            call.id = TrackingCallId.Change_Lang;
            call.trackLangData = trackData;

            FillUserData(call);
            FillLevelData(call);
            trackingService.Track(call);
        }
    }
}
