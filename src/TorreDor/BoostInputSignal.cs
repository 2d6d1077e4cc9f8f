using strange.extensions.signal.impl;

namespace TorreDor
{
	/// <summary>
	/// Boost input signal.
	/// </summary>
	public class BoostInputSignal : Signal< IBoost, int, Signal > {}
}
