using strange.extensions.signal.impl;

namespace TorreDor
{

	/// <summary>Pay check type mission complete event.</summary>
	public class PayCheckMissionDoneSignal : Signal<MissionVO> {}
}
