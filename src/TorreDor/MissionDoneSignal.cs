using strange.extensions.signal.impl;

namespace TorreDor
{
	/// <summary>Mission complete event.</summary>
	public class MissionDoneSignal : Signal<MissionVO> {}
}
