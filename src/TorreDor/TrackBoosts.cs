/*
 * Sends a Boosts tracking call carrying the injected boost action data along with user and level
 * data. TrackBoostData is a plain holder the caller fills with action, boost name, price and
 * currency type.
 */
using Alsanor.DeviceInfo;
using TorreDor;

namespace TorreDor
{
	public class TrackBoosts : TrackBase
	{
		[Inject]
		public TrackBoostData trackBoostData { get; set; }

		public override void Execute()
		{
			TrackingCall call = new TrackingCall();
			call.id = TrackingCallId.Boosts;
			call.trackBoostData = trackBoostData;

			FillUserData(call);
			FillLevelData(call);

			trackingService.Track(call);
		}

		public class TrackBoostData
		{
			public string action_made { get; set; }

			public string boost_name { get; set; }

			public int price { get; set; }

			public string currency_type { get; set; }
		}
	}
}
