/*
 * A settable count of placed moves and the phase to enter next.
 */
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public interface ILastHurrah 
	{
		int movesPlaced { get; set; }
		PhaseType nextPhase { get; set; }
	}
}
