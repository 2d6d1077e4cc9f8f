/*
 * Logs the injected funnel id and name, then sends a Funnel tracking call with them and the user
 * data only, without level data.
 */
namespace TorreDor {
public class TrackFunnel : TrackBase
{
    [Inject]
    public int id { get; set; }

    [Inject]
    public string name { get; set; }

    public override void Execute()
    {
        Log.Info("TRACK FUNNEL : " + id + " / " + name);

        TrackingCall call = new TrackingCall();

        call.id = TrackingCallId.Funnel;
        call.funnelId = id;
        call.funnelName = name;

        FillUserData(call);

        trackingService.Track(call);
    }
}
}
