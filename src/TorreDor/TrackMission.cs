/*
 * Sends a Mission tracking call carrying the injected mission_id, days, action_made, lvl and
 * mission_type along with user and level data. The nested class is a plain holder for those
 * fields.
 */
using Alsanor.DeviceInfo;
using TorreDor;

namespace TorreDor
{
    public class TrackMission : TrackBase
    {
        public class TrackMissionData
        {
            public int mission_id;
            public int days;
            public string action_made;
            public int lvl;
            public int mission_type;
        }


        [Inject]
        public TrackMissionData trackMissionData { get; set; }


        public override void Execute()
        {
            TrackingCall call = new TrackingCall();
            call.id = TrackingCallId.Mission;
            call.trackMissionData = trackMissionData;

            FillUserData(call);
            FillLevelData(call);
            trackingService.Track(call);
        }
    }
}
