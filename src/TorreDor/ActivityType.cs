/*
 * Names in-game activity kinds and tutorial arrow positions. ActivityType values are sparse and
 * not in numeric order, so they identify activities by number rather than by position in the list.
 */
namespace TorreDor
{
	/// <summary>
	/// Numbers missing from the list, such as 11 or 14, still cast to ActivityType but carry no
	/// name, so Enum.IsDefined returns false and ToString yields the digits.
	/// </summary>
	public enum ActivityType
	{
		None = 0,
		DiscountCurrency = 1,
		DiscountEnergy = 2,
		DiscountCoin = 3,
		DiscountGacha = 4,
		DiscountRevive = 5,
		DiscountBuff = 6,
		DiscountSkill = 7,
		GachaCreditUp = 8,
		DailyLogin = 9,
		EnergyRecharge = 10,
		ThemeScoreUp = 12,
		PayUnlockMini = 13,
		FreeBuff = 15,
		FreeLuckyBonus = 16,
		HalloweenLogin = 20,
		Christmas = 21,
		NewYear = 23,
		CheckMissionConfigActivityOpen = 26,
		RewardNumRateUp = 27,
		DiamondPackagesShop = 28,
		FirstGoldBox = 29,
		TreasureChallengeTimes = 30,
		TreasureRewardUp = 31,
		FirstCoinMultiple = 32,
		CallBackOldPlayer = 33,
		FreeEnergy = 34,
		AddScore = 35,
		ToysScoreUp2 = 41,
		FirstCoinDouble2 = 44,
		FirstCurrencyDiscount = 45,
		November2017 = 81,
		KeepOnline = 82,
		RateUp1000 = 101,
		RateUp2000 = 102,
		RateUp3000 = 103,
		RateUp4000 = 104,
		RateUp5000 = 105,
		ChargeSingle = 111,
		ChargeTotal = 112,
		CostTotal = 113,
		SuperRevive = 115,
		SendHeart = 120,
		NewBieComing = 121,
		AdServicesHud = 122,
		AdServicesEnergy = 123,
		AdServicesPrestart = 124,
		AdServicesHeart = 125,
		RateUpThemes = 300,
		DefaultEventMap = 400,
		EventMap2 = 410,
		EventMap3 = 420,
		OfficialRank = 401,
		DefaultEventMapShop = 500,
		DefaultLinkage = 501,
		UniteActivity = 502,
		AppLink = 503,
		SerialVectory = 504,
		TotalCollect = 505
	}

	/// <summary>
	/// None is zero and therefore the default position.
	/// </summary>
	public enum ArrowPostion
	{
		None = 0,
		Companion = 1,
		Boost1 = 2,
		Boost2 = 3,
		Boost3 = 4,
		middle = 5
	}
}
