using strange.extensions.signal.impl;

namespace TorreDor
{
	/// <summary>
	/// Companion skill command input event.
	/// </summary>
	public class CompanionSkilltInputSignal : Signal< int > {}
}
