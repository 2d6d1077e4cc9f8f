using strange.extensions.signal.impl;

namespace TorreDor
{
	/// <summary>
	/// Puzzle type mission complete event.
	/// </summary>
	public class PuzzleMissionDoneSignal : Signal {}
}
