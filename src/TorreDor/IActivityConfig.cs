/*
 * Contract for the activity configuration that the rest of the game queries. It holds on/off flags
 * for each activity and discount, the control ids, rates and avatar ids that go with them, and
 * lookups that tie activities to levels, avatars and event maps. Callers read flags, resolve an
 * activity by type, by level or by level range, and fetch map data and popup conditions.
 * UpdateMapData and UpdateActivityMapData refresh the map data. It extends IUpdateable.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
	public interface IActivityConfig : IUpdateable
	{
		bool chargeSingle{ get; }
		bool chargeTotal{ get; }
		bool costTotal{ get; }
		/// <summary>
		/// These flags have setters, so callers can switch them on the shared config, whereas the
		/// get-only flags cannot be changed through this interface.
		/// </summary>
		bool sendHeartActivity{ get; set; }
		bool appLinkActivity{ get; set; }
		bool superRevive{ get; set; }
		bool totalCollect{ get; set; } 
		bool newBieActivity { get; set; }
		int totalCollectControlId{ get; set; } 
		int totalCollectMinLevelId{ get; set; } 
		int newBieRewardId{ get; set; }
		int sendHeartActivityId{ get; }
		int sendHeartMainLevelNum{ get; }		
		int chargeSingleControlId{get;}
		int chargeTotalControlId{get;}
		int serialVectoryControlId{get;}
		/// <summary>
		/// Cost-total and app-link controls come as id lists, unlike the single control ids above
		/// them.
		/// </summary>
		List<int> CostTotalControlIds{get;}
		List<int> AppLinkControlIds { get; }
		bool UnitedAvtivity {get;}
		bool freeEnergy { get; }
		bool serialVectory {get;set;}
		bool keepOnline {get;set;}
		bool addScore { get; }
		bool openOfficialRank { get; }	
		/// <summary>
		/// addScoreRate is an int, while toysScoreUpRate and themeScoreUpRate below are floats.
		/// </summary>
		int addScoreRate { get; }
		int officialRankType { get; }
		int officialRankActivityId { get; }
		bool discountCurrency{get;}
		bool discountEnergy { get; }	
		bool discountCoin { get; }	
		bool discountGacha { get; }	
		bool discountRevive { get; }
		bool discountBuff { get; }	
		bool discountSkill { get; }	
		bool creditUp { get; }
		int rateUpAvatar { get; }
		int rateUpTheme { get; }
		bool dailyLogin { get; }
		bool energyRecharge { get; }
		bool payUnlockMini { get;  }
		int toysScoreUpAvatar { get; }
		float toysScoreUpRate { get; }
		int coinDoubleAvatar { get; }
		int themeScoreUpLevel { get; }
		float themeScoreUpRate { get; }
		int themeScoreUpAvatar { get; }
		bool toysScoreUp { get; set; }
		bool themeScoreUp { get; set; }
		bool freeLuckyBonus { get; }
		bool eventMap { get;  }
		int currentEventMapId { get;  set; }
		bool inEventMapShop { get; }
		bool outEventMapShop { get; }
		bool eventLogin{ get; }
		int eventLoginID{ get; }
		string eventLoginMailID{ get; }
		int eventShopEventID { get;}
		int eventShopEventnum { get;}
		string eventShopTipsKey { get; }
		bool eventReplaceMusic { get; }
		string androidJumpScheme { get; }
		string androidPackageName { get; }
		string iosJumpScheme { get;  }
		string appsflyerOneLinkUrl { get; }
		int rewardLevelCanPlayedTimes { get; }
		ItemTypeId eventShopCurrencyType { get;  }
		ActivityType currentActivityType { get; set; }
		List<ActivityType> eventMapActivityType { get; }

		/// <summary>
		/// Level ranges for one activity come back as a list of StringPair entries.
		/// </summary>
		List<StringPair> GetLevelRangeByActivityId(int activityId);
		void CheckActivity();
		IActivity GetActivity(int type);
		/// <summary>
		/// One level resolves to a single activity id, while the list form takes a minimum and a
		/// maximum level and returns a list of ids.
		/// </summary>
		int GetActivityIdByLevelId(int levelId);
		List<int> GetActivityIdByLevelIdList(int levelsmin,int levelsmax);
		int GetMaxShowMapCount();
		int GetMaxMapCount();
		int GetEventMapId();
		int GetMaxShowLevelIndex();
		/// <summary>
		/// Map data is fetched either by an explicit activity id or for the current map.
		/// </summary>
		ActivityConfig.ActivityMapData GetActivityMapDataByID(int activityID);
		ActivityConfig.ActivityMapData GetCurrentActivityMapData();

		/// <summary>
		/// Each of these per-feature lists holds pairs of two ints.
		/// </summary>
		List<KeyValuePair<int,int>> freeEnergyLevelPairs {get;}
		List<KeyValuePair<int,int>> addScoreLevelPairs {get;}
		List<KeyValuePair<int,int>> CoinDoubleLevelPairs { get; }
		List<KeyValuePair<int,int>> ToysScoreupLevelPairs { get; }
		List<KeyValuePair<int,int>> TotalCollectLevelPairs { get; }
		List<KeyValuePair<int,int>> SuperReviveLevelPairs { get; }

		List<int> UnitedIds{ get; }
		bool eventJumpLevel {get;}
		bool levelBindToAvatar { get; }
		/// <summary>
		/// GetAvatarByLevel and GetLevelsByAvatar give both directions of the link between levels
		/// and avatars.
		/// </summary>
		int GetAvatarByLevel(int level);
		List<int> GetLevelsByAvatar(int avatar);
		bool isDiamondPackagesShopOpened { get; set; }
		DateTime diamondPackagesShopEndTime { get; }
		DateTime sendHeartEndTime { get; }
		int treasureRewardUpRatio {get;}
		bool isOpendFirstGoldBox { get; }
		bool isCallBackOldPlayer { get; }
		List<int> eventMapIdList { get;  }

		/// <summary>
		/// UpdateMapData takes raw JSON, while UpdateActivityMapData takes only an event id.
		/// </summary>
		void UpdateMapData(JSONNode data);
		void UpdateActivityMapData(int eventId);
		/// <summary>
		/// Popup conditions are keyed by activity type and a string popup id. The plural form
		/// returns all conditions for a type in a dictionary keyed by that id string.
		/// </summary>
		ActivityConfig.ActivityMapData.PopupCondition GetPopupConditionInfo(int activityType, string popupID);

		Dictionary<string, ActivityConfig.ActivityMapData.PopupCondition> GetPopupConditionsInfo(int activityType);

		string GetEventString();

		bool FirstCurrencyDiscount { get; }

		DateTime FirstCurrencyDiscountStartTime { get; }
	}
}
