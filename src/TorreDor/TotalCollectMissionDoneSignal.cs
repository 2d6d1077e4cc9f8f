using strange.extensions.signal.impl;

namespace TorreDor
{
	/// <summary>
	/// Total collect type mission complete event.
	/// </summary>
	public class TotalCollectMissionDoneSignal : Signal {}
}
