/*
 * Reports a finished puzzle. It sends a Puzzle tracking call with the injected picture id plus
 * user and level data. It then pushes a puzzle_mission_done entry with the same id and the device
 * id to the pitaya log.
 */
using Pitaya.Services;
using Alsanor.DeviceInfo;

namespace TorreDor
{
    public class TrackPuzzle : TrackBase
    {
        public class TrackPuzzleData
        {
            public int picId { get; set; }
        }

        [Inject]
        public TrackPuzzleData trackPuzzleData { get; set; }
        
        [Inject]
        public IPitayaService pitayaService { get; set; }

        public override void Execute()
        {
            TrackingCall call = new TrackingCall();
            call.id = TrackingCallId.Puzzle;
            call.trackPuzzleData = trackPuzzleData;

            FillUserData(call);
            FillLevelData(call);
            trackingService.Track(call);
            #region sumikko埋点
            //event term 6.拼图任务事件
            //拼图完成
            System.Collections.Generic.Dictionary<string, string> paramData = new System.Collections.Generic.Dictionary<string, string>();
            // This log push runs after the main tracking call on every execution, whatever the
            // picture id is.
            paramData["type"] = "puzzle_mission_done";
            paramData["pic_id"] = trackPuzzleData.picId.ToString();
            paramData["device_id"] = DeviceId.uniqueIdentifier;
            pitayaService.pushLog(paramData);
            #endregion
        }
    }
}
