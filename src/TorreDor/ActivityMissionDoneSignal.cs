using strange.extensions.signal.impl;

namespace TorreDor
{
	/// <summary>
	/// Activity type mission complete event.
	/// </summary>
	public class ActivityMissionDoneSignal : Signal {}
}
