/*
 * Holds a count of placed moves and the phase to enter next, both reset after injection.
 */
using strange.extensions.injector.api;

namespace TorreDor
{
	public class LastHurrah : ILastHurrah
	{
		public int movesPlaced { get; set; }
		public PhaseType nextPhase { get; set; }

		[PostConstruct]
		public void Reset() {
			movesPlaced = 0;
			nextPhase = PhaseType.None;
		}
	}
}
