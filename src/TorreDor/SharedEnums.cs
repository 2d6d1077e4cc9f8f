/*
 * Lists why a round was lost and which music track plays; explicit numbers keep each value fixed
 * if members are reordered.
 */
using UnityEngine;

namespace TorreDor {
	public enum LossReasonId {
		None = 0,
		OutOfMoves = 1,
		ClimberReachedTop = 2,
		NoMovePossible = 3,
	}

	public enum MusicStreamId
	{
		WorldMap = 0,
		Game = 1,
		Story = 2,
		Chrismas_WorldMap = 3,
		Chrismas_Game = 4,
		Activity = 5,
		Normal = 6
	}
}
