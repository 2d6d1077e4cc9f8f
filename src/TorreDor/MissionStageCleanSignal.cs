using strange.extensions.signal.impl;

namespace TorreDor
{
	/// <summary>Mission stage clean event.</summary>
	public class MissionStageCleanSignal : Signal {}
}
