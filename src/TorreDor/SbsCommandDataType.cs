/*
 * Kinds of command data: paired add and set operations on currency and lives, plus a charge
 * multiplier and a level unlock.
 */
namespace TorreDor {
	public enum SbsCommandDataType {
		AddCurrency = 0,
		SetCurrency = 1,
		AddLives = 2,
		SetLives = 3,
		SetCompanionChargeMultiplier = 4,
		UnlockLevel = 5,
	}
}
