/*
 * Values 0 to 4 are set explicitly, so reordering the members keeps the stored numbers stable.
 */
namespace TorreDor
{
	public enum ITEM_FLY_ID
	{
		Moves = 0,
		Charge = 1,
		Companion = 2,
		Boosts = 3,
		Board = 4,
	}
}
