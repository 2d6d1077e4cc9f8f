/*
 * Identifies which feature entry point is unlocked; numbering starts at one, so zero matches no
 * member.
 */
namespace TorreDor {
	public enum UnlockEntryType {
		GachaEntry = 1,
		MissionEntry = 2,
		ActivityEntry = 3,
		MypageEntry = 4,
		PuzzleEntry = 5,
		EventEntry = 6,
		DiamondPackagesShopEntry = 7,
		EventGacha = 8,
	}
}
