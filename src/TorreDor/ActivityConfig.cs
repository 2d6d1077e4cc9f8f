/*
 * Turns a server list of timed activities into flags, numeric settings and level lists that other
 * game code reads, and keeps a second table of per-activity map data with level ranges and popup
 * conditions. Update keeps the JSON entries whose minimum version is at or below the running app
 * version and whose usable flag is 1, then calls CheckActivity and dispatches the injected refresh
 * signal. CheckActivity resets most derived values, handles each activity whose time window
 * contains the current moment according to its type, then copies map data for the current event
 * map into static LevelType fields. UpdateMapData fills the map table from a separate JSON node,
 * and the level-range, popup and map-data lookups only find entries after it has run.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Alsanor.Foundation.Json;
using TorreDor;

namespace TorreDor
{
	/// <summary>
	/// Holds the parsed activity state as properties. Most have private setters that only
	/// CheckActivity writes, so their values reflect the latest CheckActivity call.
	/// </summary>
	public class ActivityConfig : IActivityConfig, IUpdateable
	{
		#region 属性定义
		/// <summary>
		/// Update calls Dispatch on this signal after CheckActivity, so it must be injected before
		/// Update receives non-null data.
		/// </summary>
		[Inject]
		public ActivityRefreshSignal activiyRefreshSignal {
			get;
			set;
		}

		//活动类型 begin
		public bool freeEnergy { get; private set; }

		/// <summary>
		/// Set to true by a SerialVectory activity with a non-empty arg, and reset to false by
		/// CheckActivity. The public setter also lets other code change it between refreshes.
		/// </summary>
		public bool serialVectory {
			get;
			set;
		}

		public bool addScore { get; private set; }

		/// <summary>
		/// Taken from the text after the first '$' in an AddScore arg, and reset to 0 by
		/// CheckActivity.
		/// </summary>
		public int addScoreRate { get; private set; }

		public bool openOfficialRank {
			get;
			private set;
		}

		/// <summary>
		/// Second comma field of an OfficialRank arg. CheckActivity sets it back to 1 before the
		/// scan, not 0.
		/// </summary>
		public int officialRankType {
			get;
			private set;
		}

		/// <summary>
		/// First comma field of an OfficialRank arg. CheckActivity does not reset it, so it keeps
		/// its last parsed value when no rank activity is active.
		/// </summary>
		public int officialRankActivityId { get; private set; }

		/// <summary>
		/// Pairs come from an arg of the form "a,b|c,d". For example "3,10|20,30" yields (3,10) and
		/// (20,30). The getter returns the same list instance that CheckActivity clears and
		/// refills, so a caller holding the reference sees its contents change.
		/// </summary>
		public List<KeyValuePair<int, int>> freeEnergyLevelPairs {
			get {
				return mFreeEnergyLevelPairs;
			}
			private set {
				mFreeEnergyLevelPairs = value;
			}
		}

		public List<KeyValuePair<int, int>> addScoreLevelPairs {
			get { return mAddScoreLevelPairs; }
			private set { mAddScoreLevelPairs = value; }
		}

		/// <summary>
		/// Filled from the part after '$' in a FirstCoinDouble2 arg, using the same "a,b|c,d" pair
		/// format as the other level-pair lists.
		/// </summary>
		public List<KeyValuePair<int, int>> CoinDoubleLevelPairs
		{
			get
			{
				return mCoinDoubleLevelPairs;
			}

			private set
			{
				mCoinDoubleLevelPairs = value;
			}
		}

		/// <summary>
		/// Filled from the third '$' field of a ToysScoreUp2 arg.
		/// </summary>
		public List<KeyValuePair<int, int>> ToysScoreupLevelPairs
		{
			get
			{
				return mToysScoreupLevelPairs;
			}

			private set
			{
				mToysScoreupLevelPairs = value;
			}
		}

		/// <summary>
		/// Filled from the part after '$' in a TotalCollect arg. The same loop also lowers
		/// totalCollectMinLevelId.
		/// </summary>
		public List<KeyValuePair<int, int>> TotalCollectLevelPairs
		{
			get
			{
				return mTotalCollectLevelPairs;
			}

			private set
			{
				mTotalCollectLevelPairs = value;
			}
		}

		/// <summary>
		/// Filled from a SuperRevive arg, which is a plain "a,b|c,d" list.
		/// </summary>
		public List<KeyValuePair<int, int>> SuperReviveLevelPairs
		{
			get
			{
				return mSuperReviveLevelPairs;
			}

			private set
			{
				mSuperReviveLevelPairs = value;
			}
		}

		/// <summary>
		/// Each discount flag is set to true just by the presence of an active activity of the
		/// matching type. No arg is read for these.
		/// </summary>
		public bool discountCurrency { get; private set; }

		public bool discountEnergy { get; private set; }

		public bool discountCoin { get; private set; }

		public bool discountGacha { get; private set; }

		public bool discountRevive { get; private set; }

		public bool discountBuff { get; private set; }

		public bool discountSkill { get; private set; }

		public bool chargeSingle { get; private set; }

		public bool chargeTotal { get; private set; }

		public bool costTotal { get; private set; }

		/// <summary>
		/// Set to true only when a TotalCollect arg splits on '$' into exactly two parts. A public
		/// setter also lets other code change it.
		/// </summary>
		public bool totalCollect {
			get;
			set;
		}

		public bool superRevive {
			get;
			set;
		}

		public bool keepOnline {
			get;
			set;
		}

		public bool newBieActivity {
			get;
			set;
		}

		public bool sendHeartActivity {
			get;
			set;
		}

		public bool appLinkActivity {
			get;
			set;
		}

		//活动类型 end

		//活动参数 begin
		public int totalCollectControlId {
			get;
			set;
		}

		/// <summary>
		/// Reset to 120 by CheckActivity, then lowered to the smallest first field minus one among
		/// the TotalCollect pairs. For example, pairs "50,3|80,5" give 49. If every first field is
		/// above 120, it stays 120.
		/// </summary>
		public int totalCollectMinLevelId {
			get;
			set;
		}

		/// <summary>
		/// CheckActivity resets this to 4708 and replaces it only when a NewBieComing arg parses as
		/// an integer.
		/// </summary>
		public int newBieRewardId {
			get;
			set;
		}

		/// <summary>
		/// Second comma field of a SendHeart arg, with a default of 1.
		/// </summary>
		public int sendHeartMainLevelNum { get; private set; }

		public int sendHeartActivityId { get; private set; }

		// 活动参数 end
		public int serialVectoryControlId { get; private set; }

		public int chargeSingleControlId { get; private set; }

		public int chargeTotalControlId { get; private set; }

		/// <summary>
		/// Comma-separated integers from every active CostTotal activity are appended here. For
		/// example "3,5" adds 3 and 5.
		/// </summary>
		public List<int> CostTotalControlIds
		{
			get
			{
				return mCostTotalControlIds;
			}

			private set
			{
				mCostTotalControlIds = value;
			}
		}

		/// <summary>
		/// Filled the same way from AppLink args. The appLinkActivity flag is set even when the arg
		/// is empty and the list stays empty.
		/// </summary>
		public List<int> AppLinkControlIds
		{
			get
			{
				return mAppLinkControlIds;
			}

			private set
			{
				mAppLinkControlIds = value;
			}
		}
		#endregion 属性定义

		#region 新添加活动
		public bool creditUp { get; private set; }

		/// <summary>
		/// Holds the activity type number itself for the RateUp1000 through RateUp5000 cases. When
		/// several are active, the last one scanned wins.
		/// </summary>
		public int rateUpAvatar { get; private set; }

		public int rateUpTheme { get; private set; }

		public bool dailyLogin { get; private set; }

		public bool isCallBackOldPlayer { get; private set; }

		public bool energyRecharge { get; private set; }

		public bool payUnlockMini { get; private set; }

		/// <summary>
		/// The ToysScoreUp2 avatar field divided by CharacterConstants.CHARACTER_NUM_LIMIT with
		/// integer division, so any remainder is dropped.
		/// </summary>
		public int toysScoreUpAvatar { get; private set; }

		/// <summary>
		/// CheckActivity does not assign this or themeScoreUp. They change only through their
		/// public setters.
		/// </summary>
		public bool toysScoreUp { get; set; }

		public bool themeScoreUp { get; set; }

		/// <summary>
		/// Parsed with the invariant culture, so the arg must use '.' as the decimal separator
		/// whatever the device locale is.
		/// </summary>
		public float toysScoreUpRate { get; private set; }

		public int toysScoreupLevelMin { get; private set; }

		public int toysScoreupLevelMax { get; private set; }

		public int coinDoubleAvatar { get; private set; }

		public int themeScoreUpLevel { get; private set; }

		public float themeScoreUpRate { get; private set; }

		public int themeScoreUpAvatar { get; private set; }

		public bool freeLuckyBonus { get; private set; }

		public bool eventMap { get; private set; }

		/// <summary>
		/// CheckActivity does not reset this. Christmas and NewYear overwrite it with fixed IDs,
		/// while the event-map types only fill it when it is still 0, so a value from an earlier
		/// call can carry over.
		/// </summary>
		public int currentEventMapId { get; set; }

		public int christmasEventMapId { get; set; }

		/// <summary>
		/// Set by Christmas or by a DefaultEventMapShop arg with one, two or three comma fields.
		/// </summary>
		public bool inEventMapShop { get; private set; }

		/// <summary>
		/// True when the shop's event ID is not among the event map IDs collected so far in the
		/// current scan (see GetEventMapShopStatus).
		/// </summary>
		public bool outEventMapShop { get; private set; }

		public int eventShopEventID { get; private set; }

		public int eventShopEventnum { get; private set; }

		/// <summary>
		/// Third comma field of a DefaultEventMapShop arg. It stays empty for the one- and
		/// two-field forms.
		/// </summary>
		public string eventShopTipsKey { get; private set; }

		public bool eventLogin { get; private set; }

		public int eventLoginID { get; private set; }

		/// <summary>
		/// Defaults to "eventLogin". It is replaced only by a non-empty second comma field of a
		/// HalloweenLogin arg.
		/// </summary>
		public string eventLoginMailID { get; private set; }

		public bool eventReplaceMusic { get; private set; }

		public bool eventJumpLevel { get; private set; }

		/// <summary>
		/// Set by the NewYear activity. GetLevelsByAvatar and GetAvatarByLevel read the
		/// NewYear_Data mapping that goes with it.
		/// </summary>
		public bool levelBindToAvatar { get; private set; }
        #endregion 新添加活动

        #region newBieHappyTime权益活动
        public bool UnitedAvtivity { get; private set; }
		public bool FirstCurrencyDiscount { get; private set; }
		/// <summary>
		/// Start time of the active FirstCurrencyDiscount activity. CheckActivity does not reset
		/// it, so it keeps its old value after that activity ends.
		/// </summary>
		public DateTime FirstCurrencyDiscountStartTime { get; private set; }
		/// <summary>
		/// Non-empty comma fields of a UniteActivity arg, converted with ToInt.
		/// </summary>
		public List<int> UnitedIds
		{
			get
			{
				return mUnitedIds;
			}

			private set
			{
				mUnitedIds = value;
			}
		}

		/// <summary>
		/// The scheme, package name and link fields are all filled from a DefaultLinkage arg split
		/// on '|'.
		/// </summary>
		public string androidJumpScheme { get; private set; }

		public string androidPackageName { get; private set; }

		public string iosJumpScheme { get; private set; }

		public string appsflyerOneLinkUrl { get; private set; }

		/// <summary>
		/// CheckActivity resets this to ItemTypeId.None. Christmas or a valid DefaultEventMapShop
		/// arg sets it to EventDrop1.
		/// </summary>
		public ItemTypeId eventShopCurrencyType { get; private set; }

		public bool isDiamondPackagesShopOpened { get; set; }
		
		/// <summary>
		/// End time of the active DiamondPackagesShop activity. CheckActivity does not reset it.
		/// </summary>
		public DateTime diamondPackagesShopEndTime { get; private set; }

		/// <summary>
		/// Taken from the SendHeart activity's over_time only when its arg has exactly two comma
		/// fields.
		/// </summary>
		public DateTime sendHeartEndTime { get; private set; }

		/// <summary>
		/// Defaults to 1. A TreasureChallengeTimes activity replaces it with its arg converted by
		/// ToInt, or with 1 when the arg is null.
		/// </summary>
		public int rewardLevelCanPlayedTimes { get; private set; }
		/// <summary>
		/// Defaults to 1 when no activity is present. A TreasureRewardUp activity with a null arg
		/// sets it to 2 instead.
		/// </summary>
		public int treasureRewardUpRatio { get; private set; }

		public bool isOpendFirstGoldBox
        {
            get; private set;
        }
        #endregion

        #region eventmap
        /// <summary>
        /// Parallel to eventMapActivityType. Both are appended together by the event-map cases, so
        /// the same index refers to the same activity.
        /// </summary>
        public List<int> eventMapIdList {
			get { return mEventMapIdList; }
			private set { mEventMapIdList = value; }
		}

		public List<ActivityType> eventMapActivityType {
			get { return mEventMapActivityType; }
			private set { mEventMapActivityType = value; }
		}

		/// <summary>
		/// Set to the first event-map type seen, and only while it is still None. CheckActivity
		/// does not reset it. GetEventMapId uses it to choose which activity's arg to read.
		/// </summary>
		public ActivityType currentActivityType {
			get;
			set;
		}
		#endregion eventmap

		/// <summary>
		/// Returns the list stored under the avatar key in NewYear_Data.newyear_lv_avatar without
		/// checking whether the key exists.
		/// </summary>
		public List<int> GetLevelsByAvatar (int avatar)
		{
			return NewYear_Data.newyear_lv_avatar [avatar];
		}
		/// <summary>
		/// Scans the keys in enumeration order and returns the first avatar whose level list
		/// contains the level. It returns 0 when none does.
		/// </summary>
		public int GetAvatarByLevel (int level)
		{
			foreach (var key in NewYear_Data.newyear_lv_avatar.Keys) {
				if (NewYear_Data.newyear_lv_avatar[key].Contains(level)) {
					return key;
				}
			}
			return 0;
		}

		#region IActivity
		/// <summary>
		/// The list instances are created once and then cleared in place by CheckActivity, never
		/// replaced. References handed out by the properties therefore stay valid.
		/// </summary>
		private List<KeyValuePair<int, int>> mFreeEnergyLevelPairs = new List<KeyValuePair<int, int>>();
		private List<KeyValuePair<int, int>> mAddScoreLevelPairs = new List<KeyValuePair<int, int>>();
		private List<KeyValuePair<int, int>> mCoinDoubleLevelPairs = new List<KeyValuePair<int, int>>();
		private List<KeyValuePair<int, int>> mToysScoreupLevelPairs = new List<KeyValuePair<int, int>>();
		private List<KeyValuePair<int, int>> mTotalCollectLevelPairs = new List<KeyValuePair<int, int>>();
		private List<KeyValuePair<int, int>> mSuperReviveLevelPairs = new List<KeyValuePair<int, int>>();
		private List<int> mCostTotalControlIds = new List<int>();
		private List<int> mAppLinkControlIds = new List<int>();
		private List<int> mUnitedIds = new List<int>();
		/// <summary>
		/// Holds the version-filtered, usable activities from the last Update, including ones
		/// outside their time window. CheckActivity does the time check.
		/// </summary>
		private IList<IActivity> _activitys = new List<IActivity> ();
		private List<int> mEventMapIdList = new List<int>();
		private List<ActivityType> mEventMapActivityType = new List<ActivityType>();
		/// <summary>
		/// Keyed by activity_id. UpdateMapData rebuilds it, and the map-data lookups read it.
		/// </summary>
		private Dictionary<int, ActivityConfig.ActivityMapData> _activityMaps = new Dictionary<int, ActivityConfig.ActivityMapData>();
		/// <summary>
		/// Rebuilds every derived value from _activitys. Update calls it after each refresh, and it
		/// finishes by pushing the current event map's data into LevelType.
		/// </summary>
		public void CheckActivity ()
		{
			CostTotalControlIds.Clear ();
			AppLinkControlIds.Clear ();
			mEventMapIdList.Clear ();
			mEventMapActivityType.Clear ();
			UnitedAvtivity = false;
			freeEnergy = false;
			serialVectory = false;
			openOfficialRank = false;
			// The rank type defaults to 1 rather than 0 when no OfficialRank activity is active.
			officialRankType = 1;
			addScore = false;
			addScoreRate = 0;
			mFreeEnergyLevelPairs.Clear ();
			mAddScoreLevelPairs.Clear ();
			mToysScoreupLevelPairs.Clear ();
			mCoinDoubleLevelPairs.Clear ();
			mTotalCollectLevelPairs.Clear ();
			mSuperReviveLevelPairs.Clear ();
			mUnitedIds.Clear ();

			discountCurrency = false;
			discountEnergy = false;
			discountCoin = false;
			discountGacha = false;
			discountRevive = false;
			discountBuff = false;
			discountSkill = false;

			chargeSingle = false;
			chargeTotal = false;
			costTotal = false;
			sendHeartActivity = false;
			appLinkActivity = false;
			newBieActivity = false;
			totalCollect = false;
			superRevive = false;
			keepOnline = false;
			newBieRewardId = 4708;

			chargeSingleControlId = 0;
			chargeTotalControlId = 0;

			totalCollectControlId = 0;
			totalCollectMinLevelId = 120;

			creditUp = false;
			rateUpAvatar = 0;
			rateUpTheme = 0;
			dailyLogin = false;

			energyRecharge = false;

			payUnlockMini = false;
			toysScoreUpAvatar = 0;
			toysScoreUpRate = 0;
			coinDoubleAvatar = 0;
			themeScoreUpLevel = 0;
			themeScoreUpRate = 0;
			themeScoreUpAvatar = 0;

			freeLuckyBonus = false;
			eventMap = false;
			inEventMapShop = false;
			outEventMapShop = false;
			christmasEventMapId = 0;
			eventShopEventID = 0;
			eventShopEventnum = 0;
			eventShopTipsKey = "";
			eventShopCurrencyType = ItemTypeId.None;

			eventLogin = false;
			eventLoginID = 0;
			eventLoginMailID = "eventLogin";
			eventReplaceMusic = false;
			// Captured once, so every activity is compared against the same instant. It uses local
			// device time.
			DateTime now = DateTime.Now;
			toysScoreupLevelMax = 0;
			toysScoreupLevelMin = 0;
			levelBindToAvatar = false;
			androidJumpScheme = "";
			androidPackageName = "";
			iosJumpScheme = "";
			appsflyerOneLinkUrl = "";
			rewardLevelCanPlayedTimes = 1;
			treasureRewardUpRatio = 1;
			isCallBackOldPlayer = false;
			isDiamondPackagesShopOpened = false;
			isOpendFirstGoldBox = false;
			FirstCurrencyDiscount = false;
			sendHeartActivityId = 0;
			sendHeartMainLevelNum = 1;
			foreach (var iActivity in _activitys) {
				// Both ends are inclusive. An activity whose start_time equals now, or whose
				// over_time equals now, counts as active.
				if (iActivity.start_time > now || iActivity.over_time < now) {
					continue;
				}

				// Inside this switch, continue jumps to the next activity, while break leaves the
				// switch and then also reaches the next activity. Both end the current activity's
				// handling.
				ActivityType _type = (ActivityType)iActivity.type;
				switch (_type) {
				case ActivityType.FreeEnergy:
					if (string.IsNullOrEmpty (iActivity.arg)) {
						continue;
					}
					freeEnergy = true;
					// Entries that do not split into exactly two comma fields are skipped.
					// int.Parse throws on non-numeric halves, and that exception leaves
					// CheckActivity partway through.
					string[] freeEnergyLevelPair = iActivity.arg.Split (new char[]{ '|' });
					foreach (var aPair in freeEnergyLevelPair) {
						string[] levelConfigArray = aPair.Split (new[]{ ',' });
						if (levelConfigArray.Length != 2) {
							continue;
						}
						KeyValuePair<int,int> addScoreLevelPair = new KeyValuePair<int, int> (int.Parse (levelConfigArray [0]), int.Parse (levelConfigArray [1]));
						freeEnergyLevelPairs.Add (addScoreLevelPair);
					}
					break;
				case ActivityType.ChargeSingle:
					if (string.IsNullOrEmpty (iActivity.arg)) {
						continue;
					}
					// The flag is set before int.Parse, so a non-numeric arg throws after
					// chargeSingle is already true.
					chargeSingle = true;
					chargeSingleControlId = int.Parse (iActivity.arg);
					break;
				case ActivityType.ChargeTotal:
					if (string.IsNullOrEmpty (iActivity.arg)) {
						continue;
					}
					chargeTotal = true;
					chargeTotalControlId = int.Parse (iActivity.arg);
					break;
				case ActivityType.CostTotal:
					if (string.IsNullOrEmpty (iActivity.arg)) {
						continue;
					}
					costTotal = true;
					string[] costTotalControlIdArray = iActivity.arg.Split (new[]{ ',' });
					foreach (var idString in costTotalControlIdArray) {
						CostTotalControlIds.Add (int.Parse (idString));
					}
					break;
				case ActivityType.SendHeart:
					if (string.IsNullOrEmpty(iActivity.arg))
					{
						continue;
					}

					// Expects "activityId,mainLevelNum". For example "7,3" gives ID 7 and level
					// number 3 and records the activity's end time.
					string[] sendHeartArray = iActivity.arg.Split(',');
					if (sendHeartArray == null || sendHeartArray.Length != 2)
					{
						continue;
					}

					sendHeartActivity = true;
					sendHeartActivityId = int.Parse(sendHeartArray[0]);
					sendHeartMainLevelNum = int.Parse(sendHeartArray[1]);
					sendHeartEndTime = iActivity.over_time;
					break;
				case ActivityType.NewBieComing:
					if (string.IsNullOrEmpty (iActivity.arg)) {
						continue;
					}
					int rewardId = 0;
					// TryParse leaves newBieRewardId at its default and the flag false when the
					// arg is not an integer. In that case it only logs an error.
					if (int.TryParse (iActivity.arg, out rewardId)) {
						newBieRewardId = rewardId;
						newBieActivity = true;
					} else {
						Debug.LogError ("ActivityConfig check NewBie error: can't parse arg=" + iActivity.arg);
					}
					break;
				case ActivityType.FirstCurrencyDiscount:
					FirstCurrencyDiscount = true;
					FirstCurrencyDiscountStartTime = iActivity.start_time;
					break;
				case ActivityType.AddScore:
					if (string.IsNullOrEmpty (iActivity.arg)) {
						continue;
					}
					addScore = true;
					// Expects "pairs$rate". For example "1,10|11,20$50" gives rate 50 and pairs
					// (1,10) and (11,20). An arg with no '$' makes arg[1] throw
					// IndexOutOfRangeException.
					string[] arg =iActivity.arg.Split (new char[]{ '$' });
					addScoreRate = int.Parse (arg [1]);
					string[] levelConfigArrays = arg [0].Split (new char[]{ '|' });
					foreach (var aPair in levelConfigArrays) {
						string[] levelConfigArray = aPair.Split (new[]{ ',' });
						if (levelConfigArray.Length != 2) {
							continue;
						}
						KeyValuePair<int,int> addScoreLevelPair = new KeyValuePair<int, int> (int.Parse (levelConfigArray [0]), int.Parse (levelConfigArray [1]));
						addScoreLevelPairs.Add (addScoreLevelPair);
					}
					break;
				case ActivityType.OfficialRank:
					if (!string.IsNullOrEmpty(iActivity.arg))
					{
						// Expects "activityId,type". Any other field count logs an error and
						// leaves openOfficialRank false.
						string[] tmpArg = iActivity.arg.Split(new[] { ',' });

						if (tmpArg != null && tmpArg.Length == 2)
						{
							openOfficialRank = true;
							officialRankActivityId = tmpArg[0].ToInt();
							officialRankType = tmpArg[1].ToInt();
						}
						else
						{
							Debug.LogError("ActivityConfig check OfficialRank error: can't parse arg=" + iActivity.arg);
						}
					}
					else
					{
						Debug.LogError("ActivityConfig check OfficialRank error: missing arg");
					}
					break;
				case ActivityType.DiscountCurrency:
					discountCurrency = true;
					break;
				case ActivityType.DiscountEnergy:
					discountEnergy = true;
					break;
				case ActivityType.DiscountCoin:
					discountCoin = true;
					break;
				case ActivityType.DiscountGacha:
					discountGacha = true;
					break;
				case ActivityType.GachaCreditUp:
					creditUp = true;
					break;
				case ActivityType.DiscountRevive:
					discountRevive = true;
					break;
				case ActivityType.DiscountBuff:
					discountBuff = true;
					break;
				case ActivityType.DiscountSkill:
					discountSkill = true;
					break;
				case ActivityType.DailyLogin:
					dailyLogin = true;
					break;
				case ActivityType.EnergyRecharge:
					energyRecharge = true;
					break;
				case ActivityType.ToysScoreUp2:
					if (string.IsNullOrEmpty(iActivity.arg))
						continue;
					// Expects "rate$avatar$pairs". For example "1.5$N$10,20|30,40" gives rate 1.5,
					// avatar N divided by CHARACTER_NUM_LIMIT, and pairs (10,20) and (30,40).
					var toysScoreUpArgs = iActivity.arg.Split(new char[] { '$' });
					if (toysScoreUpArgs.Length != 3)
						continue;

					toysScoreUpRate = float.Parse(toysScoreUpArgs[0], System.Globalization.CultureInfo.InvariantCulture);
					toysScoreUpAvatar = int.Parse(toysScoreUpArgs[1]) / CharacterConstants.CHARACTER_NUM_LIMIT;
					string[] toysScorepLevelConfigArrays = toysScoreUpArgs[2].Split(new char[] { '|' });
					foreach (var aPair in toysScorepLevelConfigArrays)
					{
						string[] levelConfigArray = aPair.Split(new[] { ',' });
						if (levelConfigArray.Length != 2)
						{
							continue;
						}
						KeyValuePair<int, int> score = new KeyValuePair<int, int>(int.Parse(levelConfigArray[0]), int.Parse(levelConfigArray[1]));
						mToysScoreupLevelPairs.Add(score);
					}
					break;
				case ActivityType.PayUnlockMini:
					payUnlockMini = true;
					break;
				case ActivityType.FirstCoinDouble2:
					if (string.IsNullOrEmpty(iActivity.arg))
						continue;
					// Expects "avatar$pairs". The avatar field gets the same integer division as
					// in ToysScoreUp2.
					var coinDoubleArgs = iActivity.arg.Split(new char[] { '$' });
					if (coinDoubleArgs.Length != 2)
						continue;
					coinDoubleAvatar = int.Parse(coinDoubleArgs[0])/CharacterConstants.CHARACTER_NUM_LIMIT;
					string[] CoinDoubleConfigArrays = coinDoubleArgs[1].Split(new char[] { '|' });
					foreach (var aPair in CoinDoubleConfigArrays)
					{
						string[] levelConfigArray = aPair.Split(new[] { ',' });
						if (levelConfigArray.Length != 2)
						{
							continue;
						}
						KeyValuePair<int, int> score = new KeyValuePair<int, int>(int.Parse(levelConfigArray[0]), int.Parse(levelConfigArray[1]));
						mCoinDoubleLevelPairs.Add(score);
					}
					break;
				case ActivityType.FirstCoinMultiple:
					// This type's parsing is handed to FirstCoinMultiple, which keeps its own
					// state. That state is not reset at the top of CheckActivity.
					FirstCoinMultiple.UpdateFromServer(iActivity);
					break;
				case ActivityType.CallBackOldPlayer:
					isCallBackOldPlayer = true;
					break;
				case ActivityType.ThemeScoreUp:
					if (string.IsNullOrEmpty(iActivity.arg))
						continue;
					// Expects "level,avatar,rate". The avatar is divided by CHARACTER_NUM_LIMIT
					// and the rate is parsed with the invariant culture.
					var themeScoreUpArgs = iActivity.arg.Split(new char[] { ',' });
					if (themeScoreUpArgs.Length != 3)
						continue;
					themeScoreUpLevel = int.Parse(themeScoreUpArgs[0]);
					themeScoreUpAvatar = int.Parse(themeScoreUpArgs[1]) / CharacterConstants.CHARACTER_NUM_LIMIT;
					themeScoreUpRate = float.Parse(themeScoreUpArgs[2], System.Globalization.CultureInfo.InvariantCulture);
					break;
				case ActivityType.FreeBuff:
					FreeBuffActivity.UpdateFromServer(iActivity);
					break;
				case ActivityType.FreeLuckyBonus:
					freeLuckyBonus = true;
					break;
				case ActivityType.Christmas:
					// Christmas ignores its arg and uses fixed IDs for both the event map and the
					// shop, overwriting any currentEventMapId set earlier.
					eventMap = true;
					currentEventMapId = 21;
					inEventMapShop = true;
					eventShopEventID = 21;
					eventShopEventnum = 0;
					eventShopCurrencyType = ItemTypeId.EventDrop1;
					eventReplaceMusic = true;
					break;
				case ActivityType.HalloweenLogin:
					// The login flag and ID are set before the arg check, so they stay set even
					// when the arg is missing or malformed. Only the mail ID depends on the arg.
					eventLogin = true;
					eventLoginID = 20;
					if (string.IsNullOrEmpty(iActivity.arg))
						continue;
					var loginArgs = iActivity.arg.Split(new char[] { ',' });
					if (loginArgs.Length != 2 || string.IsNullOrEmpty(loginArgs[1]))
						continue;
					eventLoginMailID = loginArgs[1];
					break;
				case ActivityType.NewYear:
					// NewYear overwrites currentEventMapId unconditionally, so event-map
					// activities scanned afterwards, which only fill it when it is 0, cannot
					// change it.
					eventMap = true;
					currentEventMapId = 23;
					levelBindToAvatar = true;
					break;

				case ActivityType.CheckMissionConfigActivityOpen:
					ModelInstance.Instance.missionConfigs.UpdateFromServer(iActivity);
					break;
				case ActivityType.RewardNumRateUp:
					ModelInstance.Instance.missionConfigs.UpdateFromServer(iActivity);
					break;		
				case ActivityType.UniteActivity:
						// Besides filling mUnitedIds, the whole activity is also passed to
						// missionConfigs. Empty pieces, for example from a trailing comma, are
						// skipped.
						UnitedAvtivity = true;
						ModelInstance.Instance.missionConfigs.UpdateFromServer(iActivity);
						string[] unitiedIdList = iActivity.arg.Split(new char[] { ',' });
						foreach (var unitiedId in unitiedIdList)
						{
							if ( !string.IsNullOrEmpty(unitiedId) )
							{
								mUnitedIds.Add(unitiedId.ToInt());
							}
						}
						break;
					case ActivityType.DiamondPackagesShop:
						isDiamondPackagesShopOpened = true;
						diamondPackagesShopEndTime = iActivity.over_time;
						// Clears the user's recorded diamond package purchases when this
						// activity's start time differs from the one stored last time.
						CheckLimitBuyCountRefresh(iActivity.start_time);
						break;
					case ActivityType.FirstGoldBox:
                        isOpendFirstGoldBox = true;
                        break;
					case ActivityType.TreasureChallengeTimes:
						rewardLevelCanPlayedTimes = iActivity.arg != null ? iActivity.arg.ToInt() : 1;
						break;
					case ActivityType.TreasureRewardUp:
						treasureRewardUpRatio = iActivity.arg != null ? iActivity.arg.ToInt() : 2;
						break;
					case ActivityType.RateUp1000:
					case ActivityType.RateUp2000:
					case ActivityType.RateUp3000:
					case ActivityType.RateUp4000:
					case ActivityType.RateUp5000:
						rateUpAvatar = iActivity.type;
						break;
					case ActivityType.RateUpThemes:
						if(string.IsNullOrEmpty(iActivity.arg))
							continue;
						// ToInt converts the arg. An empty arg skips the activity and leaves
						// rateUpTheme at 0.
						rateUpTheme = iActivity.arg.ToInt();
						break;
					case ActivityType.DefaultLinkage:
						if (string.IsNullOrEmpty(iActivity.arg))
							continue;
						// Only three or four '|' fields are used: Android scheme, iOS scheme,
						// one-link URL and, in the four-field form, Android package name. Any
						// other count leaves the defaults.
						string[] linkageArgs = iActivity.arg.Split(new char[] { '|' });
						if(linkageArgs.Length == 3)
                        {
							androidJumpScheme = linkageArgs[0];
							iosJumpScheme = linkageArgs[1];
							appsflyerOneLinkUrl = linkageArgs[2];
						}
						if (linkageArgs.Length == 4)
						{
							androidJumpScheme = linkageArgs[0];
							iosJumpScheme = linkageArgs[1];
							appsflyerOneLinkUrl = linkageArgs[2];
							androidPackageName = linkageArgs[3];
						}
						break;
					case ActivityType.November2017:
						eventReplaceMusic = true;
						break;
				case ActivityType.DefaultEventMap:
						// Expects "mapId,count". The first event map scanned fills
						// currentEventMapId and currentActivityType, and every valid entry is
						// appended to the parallel lists.
						if (!string.IsNullOrEmpty(iActivity.arg))
						{
							string[] tmpArg = iActivity.arg.Split(new[] { ',' });

							if (tmpArg != null && tmpArg.Length == 2)
							{
								eventMap = true;
								if (currentEventMapId == 0)
								{
									currentEventMapId = tmpArg[0].ToInt();
								}

								if (currentActivityType == ActivityType.None)
								{
									currentActivityType = ActivityType.DefaultEventMap;		//set first eventmap
								}

								mEventMapActivityType.Add(ActivityType.DefaultEventMap);
								mEventMapIdList.Add(tmpArg[0].ToInt());

								// Compares the user's stored official-rank activity with the
								// current map before SetCurrentOfficialRankActivity replaces it.
								// The day record becomes -1 when there is no stored activity, it
								// has no arg, or its first field names a different map.
								if(ModelInstance.Instance.user.GetCurrentOfficialRankActivity()==null|| string.IsNullOrEmpty(ModelInstance.Instance.user.GetCurrentOfficialRankActivity().arg)
									|| ModelInstance.Instance.user.GetCurrentOfficialRankActivity().arg.Split(new[] { ',' })[0].ToInt()!= currentEventMapId)
								{
									ModelInstance.Instance.user.officialRankDayrecord = -1;
								}
								ModelInstance.Instance.user.SetCurrentOfficialRankActivity(iActivity);
							}
							else
							{
								Debug.LogError("ActivityConfig check DefaultEventMap error: can't parse arg=" + iActivity.arg);
							}
						}
						else
						{
							Debug.LogError("ActivityConfig check DefaultEventMap error: missing arg");
						}
						break;
				case ActivityType.EventMap2:
					// Same handling as DefaultEventMap, except that it does not touch the user's
					// official-rank record.
					if (!string.IsNullOrEmpty(iActivity.arg))
					{
						string[] tmpArg = iActivity.arg.Split(new[] { ',' });

						if (tmpArg != null && tmpArg.Length == 2)
						{
							eventMap = true;
							if (currentEventMapId == 0)
							{
								currentEventMapId = tmpArg[0].ToInt();
							}

							if (currentActivityType == ActivityType.None)
							{
								currentActivityType = ActivityType.EventMap2;		//set first eventmap
							}

							mEventMapActivityType.Add(ActivityType.EventMap2);
							mEventMapIdList.Add(tmpArg[0].ToInt());
						}
						else
						{
							Debug.LogError("ActivityConfig check DefaultEventMap error: can't parse arg=" + iActivity.arg);
						}
					}
					else
					{
						Debug.LogError("ActivityConfig check DefaultEventMap error: missing arg");
					}
					break;
				case ActivityType.EventMap3:
					if (!string.IsNullOrEmpty(iActivity.arg))
					{
						string[] tmpArg = iActivity.arg.Split(new[] { ',' });

						if (tmpArg != null && tmpArg.Length == 2)
						{
							eventMap = true;
							if (currentEventMapId == 0)
							{
								currentEventMapId = tmpArg[0].ToInt();
							}

							if (currentActivityType == ActivityType.None)
							{
								currentActivityType = ActivityType.EventMap3;		//set first eventmap
							}

							mEventMapActivityType.Add(ActivityType.EventMap3);
							mEventMapIdList.Add(tmpArg[0].ToInt());
						}
						else
						{
							Debug.LogError("ActivityConfig check DefaultEventMap error: can't parse arg=" + iActivity.arg);
						}
					}
					else
					{
						Debug.LogError("ActivityConfig check DefaultEventMap error: missing arg");
					}
					break;
				case ActivityType.DefaultEventMapShop:
						// Accepts "shopId", "shopId,count" or "shopId,count,tipsKey".
						// outEventMapShop is computed from the event maps collected so far, so it
						// depends on whether the matching map came earlier in _activitys.
						if (!string.IsNullOrEmpty(iActivity.arg))
						{
							string[] tmpArg = iActivity.arg.Split(new[] { ',' });

							if (tmpArg != null && tmpArg.Length == 2)
							{
								inEventMapShop = true;
								eventShopEventID = tmpArg[0].ToInt();
								eventShopEventnum = tmpArg[1].ToInt();
								eventShopCurrencyType = ItemTypeId.EventDrop1;
								outEventMapShop = GetEventMapShopStatus (eventShopEventID);
							}
							else if (tmpArg != null && tmpArg.Length == 1)
							{
								inEventMapShop = true;
								eventShopEventID = tmpArg[0].ToInt();
								eventShopEventnum = 0;
								eventShopCurrencyType = ItemTypeId.EventDrop1;
								outEventMapShop = GetEventMapShopStatus (eventShopEventID);
							} else if (tmpArg != null && tmpArg.Length == 3)
							{
							    inEventMapShop = true;
							    eventShopEventID = tmpArg[0].ToInt();
							    eventShopEventnum = tmpArg[1].ToInt();
							    eventShopTipsKey = tmpArg[2];
							    eventShopCurrencyType = ItemTypeId.EventDrop1;
							    outEventMapShop = GetEventMapShopStatus (eventShopEventID);
							}
							else
							{
								Debug.LogError("ActivityConfig check DefaultEventMapShop error: can't parse arg=" + iActivity.arg);
							}
						}
						else
						{
							Debug.LogError("ActivityConfig check DefaultEventMapShop error: missing arg");
						}
						break;

				case ActivityType.AppLink:
					// The flag is set before the empty-arg check, so an AppLink activity with no
					// arg still counts as active with no control IDs.
					appLinkActivity = true;
					if (string.IsNullOrEmpty(iActivity.arg))
						continue;
					string[] appLinkControlIdArray = iActivity.arg.Split(new[] { ',' });
					foreach (var idString in appLinkControlIdArray)
					{
						AppLinkControlIds.Add(int.Parse(idString));
					}
					break;
				case ActivityType.SerialVectory:
					if (string.IsNullOrEmpty(iActivity.arg))
						continue;
					serialVectory = true;
					serialVectoryControlId = int.Parse(iActivity.arg);
					break;
				case ActivityType.TotalCollect:
					if (string.IsNullOrEmpty(iActivity.arg))
						continue;
					// Expects "controlId$pairs". Any other '$' count skips the activity before
					// totalCollect is set.
					string[] totalCollectArgs = iActivity.arg.Split(new char[] { '$' });
					if (totalCollectArgs.Length != 2)
						continue;
					totalCollect = true;
					totalCollectControlId = int.Parse(totalCollectArgs[0]);
					string[] totalCollectLevelConfigArrays = totalCollectArgs[1].Split(new char[] { '|' });
					foreach (var aPair in totalCollectLevelConfigArrays)
					{
						string[] levelConfigArray = aPair.Split(new[] { ',' });
						if (levelConfigArray.Length != 2)
						{
							continue;
						}
						KeyValuePair<int, int> score = new KeyValuePair<int, int>(int.Parse(levelConfigArray[0]), int.Parse(levelConfigArray[1]));
						mTotalCollectLevelPairs.Add(score);
						// Keeps the smallest first field minus one. Starting at 120, pairs
						// "90,1|60,2" lower it to 89 and then to 59.
						if (totalCollectMinLevelId > (int.Parse(levelConfigArray[0]) - 1))
						{
							totalCollectMinLevelId = int.Parse(levelConfigArray[0]) - 1;
						}
					}
					break;
				case ActivityType.SuperRevive:
					if (string.IsNullOrEmpty(iActivity.arg))
						continue;
					superRevive = true;
					string[] superReviveLevelConfigArrays = iActivity.arg.Split(new char[] { '|' });
					foreach (var aPair in superReviveLevelConfigArrays)
					{
						string[] levelConfigArray = aPair.Split(new[] { ',' });
						if (levelConfigArray.Length != 2)
						{
							continue;
						}
						KeyValuePair<int, int> score = new KeyValuePair<int, int>(int.Parse(levelConfigArray[0]), int.Parse(levelConfigArray[1]));
						mSuperReviveLevelPairs.Add(score);
					}
					break;
				case ActivityType.AdServicesHud:
				case ActivityType.AdServicesEnergy:
				case ActivityType.AdServicesPrestart:
				case ActivityType.AdServicesHeart:
					if (string.IsNullOrEmpty(iActivity.arg))
						continue;
					// Expects "adConfigId,times,minutes". For example "2,5,30" sets times to 5 and
					// interval to 30*60-1 = 1799 on entry 2 of the ad config table.
					string[] hintsADConfigArray = iActivity.arg.Split(new[] { ',' });
					if (hintsADConfigArray.Length != 3)
						continue;

					AdConfig hintsConfig = ModelInstance.Instance.adConfigDic.dic[int.Parse(hintsADConfigArray[0])];
					hintsConfig.times = int.Parse(hintsADConfigArray[1]);
					hintsConfig.interval = int.Parse(hintsADConfigArray[2]) * 60 - 1; // 之所以-1,主要是为了解决跨0点问题
					break;
				case ActivityType.KeepOnline:
					keepOnline = true;
					break;
				default:
					break;
				}
			}
			// Runs after the loop, once currentEventMapId and mEventMapIdList are final, so the
			// LevelType statics match this scan.
			_updateActivityMapData();
		}
		/// <summary>
		/// Returns false when the ID is already a collected event map and true otherwise. With an
		/// empty list it returns true.
		/// </summary>
		private bool GetEventMapShopStatus (int shopId)
		{
			foreach (var tmpId in mEventMapIdList) {
				if (tmpId == shopId) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Reinterprets an event map ID as an ActivityType. Only a match with November2017 has an
		/// effect: it sets eventReplaceMusic.
		/// </summary>
		private void SetEventFlag(int eventMapID)
		{
			var currentType = (ActivityType)eventMapID;
			switch (currentType)
			{
			case ActivityType.November2017:
				eventReplaceMusic = true;
				break;
			}
		}

		/// <summary>
		/// Returns the first stored activity of the given type, or null. It does not check the time
		/// window, so it can return an activity that CheckActivity skipped.
		/// </summary>
		public IActivity GetActivity (int activityID)
		{
			foreach (var tmpActivity in _activitys) {
				if (tmpActivity.type == activityID) {
					return tmpActivity;
				}
			}
			return null;
		}
		/// <summary>
		/// Asks eventTimeConfigList for the page count of the current event map. A negative answer
		/// is logged and replaced by 1.
		/// </summary>
		public int GetMaxShowMapCount ()
		{
			int result = -1;
			result = ModelInstance.Instance.eventTimeConfigList.GetCurrentPage (currentEventMapId);
			if (result < 0) {
				Debug.LogError ("The opened map count not set. We will set it as 1");
				result = 1;
			}
			return result;
		}
		/// <summary>
		/// Reads the first comma field of the arg of the activity matching currentActivityType. It
		/// returns 0 when that activity or its arg is missing, and the default map ID when the
		/// field is negative.
		/// </summary>
		public int GetEventMapId ()
		{
			var iActivity = GetActivity ((int)currentActivityType);
			int eventId = 0;
			if (iActivity != null && !string.IsNullOrEmpty (iActivity.arg)) {
				string[] tmpArg = iActivity.arg.Split (new[] { ',' });
				if (tmpArg != null && tmpArg.Length >= 2) {
					eventId = tmpArg [0].ToInt ();
				}
			}

			if (eventId < 0) {
				Debug.LogError ("Get EventMap Id error, will set default " + LevelType.DEFAULE_EVENT_MAP_ID + ".");
				eventId = LevelType.DEFAULE_EVENT_MAP_ID;
			}

			return eventId;
		}

		/// <summary>
		/// 获取事件关总共等级数
		/// </summary>
		/// <returns>事件关总共等级数</returns>
		public int GetMaxMapCount ()
		{
			// Integer division of the inclusive level span by levels per map. With start 100, max
			// 159 and 20 levels per map it gives 60/20 = 3. A leftover partial map is dropped.
			int maxMapCount = (LevelType.EVENT_AREAR_MAX_LEVEL - LevelType.EVENT_AREAR_START_LEVEL + 1) / LevelType.EVENT_LEVEL_COUNT;
			return maxMapCount;
		}

		/// <summary>
		/// 获取事件关卡最大等级
		/// </summary>
		public int GetMaxShowLevelIndex ()
		{
			int mapCount = GetMaxShowMapCount ();
			if (mapCount < 0) {
				return -1;
			}
			// With 2 shown maps, 20 levels per map and start 100 this gives 140. Because
			// GetMaxShowMapCount replaces negatives with 1, the result depends on the LevelType
			// statics set from map data.
			int result = mapCount * LevelType.EVENT_LEVEL_COUNT + LevelType.EVENT_AREAR_START_LEVEL;
			return result;
		}

		/// <summary>
		/// Returns null for an unknown activity ID instead of throwing.
		/// </summary>
		public ActivityMapData GetActivityMapDataByID (int activityID)
		{
			if (_activityMaps.ContainsKey (activityID)) {
				return _activityMaps [activityID];
			} else {
				return null;
			}
		}
		public ActivityMapData GetCurrentActivityMapData ()
		{
			// Looks up by the service instance's currentEventMapId rather than by this object's
			// field.
			return GetActivityMapDataByID (ModelInstance.Instance.acitivtyConfigService.currentEventMapId);
		}

		/// <summary>
		/// Compares version strings part by part as integers and treats missing parts as 0. "1.10"
		/// against "1.9" gives 10-9 = 1, and "2.0" against "2" gives 0. A non-numeric part makes
		/// int.Parse throw.
		/// </summary>
		private int CompareVersion (string[] verA, string[] verB)
		{
			int result = 0;
			int count = Math.Max (verA.Length, verB.Length);
			for (int i = 0; i < count; i++) {
				int a = i < verA.Length ? int.Parse (verA [i]) : 0;
				int b = i < verB.Length ? int.Parse (verB [i]) : 0;
				result = a - b;
				if (result != 0) {
					return result;
				}
			}
			return 0;
		}
		/// <summary>
		/// Replaces the stored activity list with the filtered JSON entries, then recomputes all
		/// derived state and notifies listeners. A null node changes nothing and dispatches
		/// nothing.
		/// </summary>
		public void Update (JSONNode data)
		{
			if (data == null) {
				return;
			}
			string[] curAppVersion = BuildEnvironmentConfig.current.appVersion.Split (new char[]{ '.' });
			_activitys.Clear ();
			JSONArray activityNodes = data.AsCollection ();
			foreach (var jsonNode in activityNodes) {
				var activity = new Activity ();
				activity.Update (jsonNode);
				// An activity with an empty minVer is dropped. An entry is kept only when the app
				// version is at least minVer and usable equals 1.
				if (!string.IsNullOrEmpty (activity.minVer)) {
					string[] minAppVersion = activity.minVer.Split (new char[]{ '.' });
					if (CompareVersion (curAppVersion, minAppVersion) >= 0 && activity.usable == 1) {
						_activitys.Add (activity);
					}
				}
			}
			CheckActivity ();
			activiyRefreshSignal.Dispatch ();
		}

		/// <summary>
		/// Uses the activity's start time, in ticks, as the identity of a shop period. A new period
		/// clears the user's bought package IDs and records the new start.
		/// </summary>
		private void CheckLimitBuyCountRefresh(DateTime startActivityTime)
		{
			var user = ModelInstance.Instance.user;
			var oldStartTime = user.prevDiamondPackagesShopStartTime;
			var newStartTime = startActivityTime.Ticks;
			if (oldStartTime != newStartTime)
			{
				user.diamondPackagesBuyIDs.Clear();
				user.prevDiamondPackagesShopStartTime = newStartTime;
			}
		}
		/// <summary>
		/// Writes the current map's range into the static LevelType fields, storing each level ID
		/// minus one. When no map data matches, the previous range values are kept. It always
		/// rebuilds EVENT_START_LEVELS from all collected event maps.
		/// </summary>
		private void _updateActivityMapData ()
		{
			ActivityMapData mapData = GetActivityMapDataByID (currentEventMapId);
			if (mapData != null) {
				LevelType.EVENT_AREAR_START_LEVEL = mapData.StartLevelID - 1;
				LevelType.EVENT_AREAR_MAX_LEVEL = mapData.EndLevelID - 1;
				LevelType.EVENT_LEVEL_COUNT = mapData.LevelCountPerMap;
				LevelType.EVENT_FREE_START_LEVEL = mapData.CanFreeStartLevel;
			}

			LevelType.EVENT_START_LEVELS.Clear ();
			foreach(var eventID in mEventMapIdList){
				mapData = GetActivityMapDataByID (eventID);
				if (mapData != null) {
					LevelType.EVENT_START_LEVELS.Add (mapData.StartLevelID - 1);
				}
			}
		}
		/// <summary>
		/// Same as _updateActivityMapData but for a caller-chosen map ID. It also copies the map's
		/// CanJumpLevel into eventJumpLevel.
		/// </summary>
		public void UpdateActivityMapData (int eventMapId)
		{
			ActivityMapData mapData = GetActivityMapDataByID (eventMapId);
			if (mapData != null) {
				LevelType.EVENT_AREAR_START_LEVEL = mapData.StartLevelID - 1;
				LevelType.EVENT_AREAR_MAX_LEVEL = mapData.EndLevelID - 1;
				LevelType.EVENT_LEVEL_COUNT = mapData.LevelCountPerMap;
				LevelType.EVENT_FREE_START_LEVEL = mapData.CanFreeStartLevel;
				eventJumpLevel = mapData.CanJumpLevel;
			}

			LevelType.EVENT_START_LEVELS.Clear ();
			foreach(var eventID in mEventMapIdList){
				mapData = GetActivityMapDataByID (eventID);
				if (mapData != null) {
					LevelType.EVENT_START_LEVELS.Add (mapData.StartLevelID - 1);
				}
			}
		}

		/// <summary>
		/// Builds "id,count" for each collected event-map type, joined by '|', for example
		/// "21,3|30,2". A missing activity or arg gives "0,1". Two entries of the same type both
		/// read the first matching activity's arg.
		/// </summary>
		public string GetEventString ()
		{
			StringBuilder eventString = new StringBuilder ();

			foreach (var type in mEventMapActivityType) {
				var iActivity = GetActivity ((int)type);
				int eventId = 0;
				int eventCount = 1;
				if (iActivity != null && !string.IsNullOrEmpty (iActivity.arg)) {
					string[] tmpArg = iActivity.arg.Split (new[]{ ',' });
					if (tmpArg != null && tmpArg.Length >= 2) {
						eventId = tmpArg [0].ToInt ();
						eventCount = tmpArg [1].ToInt ();
					}
				}
				eventString.Append (eventId.ToString() + ",");
				eventString.Append (eventCount.ToString());
				eventString.Append ("|");
			}

			if (eventString.Length > 0) {
				// Drops the trailing '|' left by the loop. An empty list yields an empty string.
				eventString.Remove (eventString.Length - 1, 1);
			}

			return eventString.ToString ();
		}


		/// <summary>
		/// Returns null silently when the activity has no map data, and returns null with a logged
		/// error when the popup key is absent. Keys are the popup ID text, possibly followed by a
		/// date suffix.
		/// </summary>
		public ActivityMapData.PopupCondition GetPopupConditionInfo (int activityType, string popupID)
		{
			ActivityMapData.PopupCondition result = null;
			var conditionsInfo = GetPopupConditionsInfo (activityType);
			if (conditionsInfo != null) {
				if (!conditionsInfo.TryGetValue (popupID, out result)) {
					Log.Error ("ActiivtyConfig GetPopupConditionInfo error: can't get popup condtion by activity type=" + activityType + " popup id=" + popupID);
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the live dictionary stored in the map data, not a copy of it.
		/// </summary>
		public Dictionary<string, ActivityMapData.PopupCondition> GetPopupConditionsInfo (int activityType)
		{
			Dictionary<string, ActivityMapData.PopupCondition> result = null;
			ActivityMapData activityMapInfo = null;
			if (_activityMaps.TryGetValue (activityType, out activityMapInfo)) {
				result = activityMapInfo.popupConditions;
			}

			return result;
		}

		/// <summary>
		/// Event levels are matched against each map's inclusive start and end IDs. Serial,
		/// long-challenge and special levels are matched against the popup level-ID ranges. The
		/// first match in dictionary order wins, and 0 means no match.
		/// </summary>
		public int GetActivityIdByLevelId(int levelId)
        {
			if (LevelType.IsEventLevel(levelId))
			{
				foreach (var value in _activityMaps.Values)
				{
					if (value.StartLevelID <= levelId && value.EndLevelID >= levelId)
					{
						return value.ActivityID;
					}
				}
			}
			else if (LevelType.IsSerialLevel(levelId) || LevelType.IsLongChallengeLevel(levelId) || LevelType.IsEventSpecialLevel(levelId))
			{
				foreach (var value in _activityMaps.Values)
				{
                    foreach (var popupCondition in value.popupConditions.Values)
                    {
                        if (popupCondition.IsPopupConditionType(ActivityMapData.PopupCondition.ConditionType.CleardLevelIDRange))
                        {
                            if(popupCondition.clearedLevelIDRangeMin <= levelId && popupCondition.clearedLevelIDRangeMax >= levelId)
                            {
								return value.ActivityID;
							}
						}
                    }
				}
			}
			else
			{
				Debug.LogError("error!!! level id is not event level or mesure level");
			}
			return 0;
        }

		/// <summary>
		/// Collects distinct activity IDs over an inclusive level range, in first-seen order. For
		/// example, levels 10..12 may give [5] or [5, 0] when some levels match nothing.
		/// </summary>
		public List<int> GetActivityIdByLevelIdList(int levelsmin,int levelsmax)
		{
			List<int> result = new List<int>();
			for(int i=levelsmin;i<=levelsmax;i++)
            {
				int ac = GetActivityIdByLevelId(i);
				if(!result.Contains(ac))
                {
					result.Add(ac);
				}
			}
			return result;
        }


		/// <summary>
		/// Merges the map's own level range with every popup level-ID range and returns contiguous
		/// runs as string pairs. An unknown activity ID makes the dictionary indexer throw
		/// KeyNotFoundException.
		/// </summary>
		public List<StringPair> GetLevelRangeByActivityId(int activityId)
		{
			List<int> lRange = new List<int>();
			List<StringPair> result = new List<StringPair>();
			ActivityMapData actdata = _activityMaps[activityId];
			for (int i = actdata.StartLevelID; i <= actdata.EndLevelID; i++)
			{
				if (!lRange.Contains(i))
				{
					lRange.Add(i);
				}
			}
			// When the service returns no popup table, the method returns an empty list even
			// though the map range was collected.
			var consInfo = ModelInstance.Instance.acitivtyConfigService.GetPopupConditionsInfo(activityId);
			if (consInfo != null)
			{
				foreach (var value in consInfo)
				{
					if (value.Value.IsPopupConditionType(ActivityMapData.PopupCondition.ConditionType.CleardLevelIDRange))
					{
						for (int i = value.Value.clearedLevelIDRangeMin; i <= value.Value.clearedLevelIDRangeMax; i++)
						{
							if (!lRange.Contains(i))
							{
								lRange.Add(i);
							}
						}
					}
				}

				lRange.Sort(delegate (int a, int b)
				{ return a.CompareTo(b); });

				int _minID = lRange[0];
				// Starts a new run at each gap. Levels 1,2,3,5,6 give ("1","3") and then
				// ("5","6"), with the last run added after the loop.
				for (int i = 0; i < lRange.Count - 1; i++)
				{
					if (lRange[i + 1] - lRange[i] > 1)
					{
						result.Add(new StringPair(_minID.ToString(), lRange[i].ToString()));
						_minID = lRange[i + 1];
					}
				}
				result.Add(new StringPair(_minID.ToString(), lRange[lRange.Count-1].ToString()));
				return result;

			}
			else
			{
				return result;
			}
		}

		/// <summary>
		/// Rebuilds _activityMaps from the "activity_map" array. A duplicate activity_id or a
		/// duplicate popup key makes Dictionary.Add throw ArgumentException.
		/// </summary>
		public void UpdateMapData (JSONNode data)
		{
			if (data == null) {
				return;
			}
			_activityMaps.Clear ();
			JSONArray activityMapNodes = data ["activity_map"] as JSONArray;
			foreach (var jsonNode in activityMapNodes) {
				int activityID = jsonNode ["activity_id"].AsInt ();
				ActivityMapData mapData = new ActivityMapData ();
				mapData.ActivityID = activityID;
				mapData.StartLevelID = jsonNode ["start_level_id"].AsInt ();
				mapData.EndLevelID = jsonNode ["end_level_id"].AsInt ();
				mapData.LevelCountPerMap = jsonNode ["level_count_pre_map"].AsInt ();
				mapData.ShouldHidePuzzle = jsonNode ["should_hide_puzzle"].AsInt () == 1;
				mapData.CanJumpLevel = jsonNode ["can_jump_level"].AsInt () == 1;
				string freeStartLevel = jsonNode.GetString ("free_start_level", null);
				if (!string.IsNullOrEmpty (freeStartLevel)) {
					foreach (string level in freeStartLevel.Split (new char[] {
						','
					})) {
						// Free-start levels are stored minus one, matching the offset
						// _updateActivityMapData applies to start and end IDs.
						mapData.CanFreeStartLevel.Add (int.Parse (level) - 1);
					}
				}

				if (jsonNode.HasKey ("popup_conditions")) {
					JSONArray conditionsArray = jsonNode ["popup_conditions"] as JSONArray;
					for (int i = 0; i < conditionsArray.Count; ++i) {
						ActivityMapData.PopupCondition popCondition = new ActivityMapData.PopupCondition ();

						var node = conditionsArray [i];
						if (node.HasKey ("id")) {
							popCondition.popupID = node.GetInt ("id", 0);
						} else {
							// Without an id field, the popup's index in the array becomes its ID.
							popCondition.popupID = i;		// compatible for json config
							Debug.LogError ("ActvityConfig has no popupID,Event id is " + mapData.ActivityID);
						}
						bool noConditionFlag = false;
						if (node.HasKey ("popup_picture")) {
							popCondition.popupPictureFileName = node.GetString ("popup_picture", null);
						}
						if (node.HasKey("direct_popup_picture"))
						{
							popCondition.directPopupPictureFileName = node.GetString("direct_popup_picture", null);
						}


						// The three condition kinds are OR-ed as bit flags, so one node may carry
						// several. The flag records whether at least one was found.
						if (node.HasKey ("cleared_level_count") && node.GetInt("cleared_level_count",0) > 0) {
							popCondition.SetPopupConditionType (ActivityMapData.PopupCondition.ConditionType.ClearedLevelCount);
							popCondition.clearedLevelCount = node.GetInt ("cleared_level_count", 0);
							noConditionFlag = true;
						}

						if (node.HasKey ("clear_level_id_range_min") && node.GetInt("clear_level_id_range_min",0) > 0) {
							// A level-ID range is recorded only when both the minimum and the
							// maximum are positive. A missing maximum is logged and adds no range.
							if (node.HasKey (AFEventValueKey.ClearLevelMaxId) && node.GetInt(AFEventValueKey.ClearLevelMaxId,0) > 0) {
								popCondition.SetPopupConditionType (ActivityMapData.PopupCondition.ConditionType.CleardLevelIDRange);
								popCondition.clearedLevelIDRangeMin = node.GetInt ("clear_level_id_range_min", 0);
								popCondition.clearedLevelIDRangeMax = node.GetInt (AFEventValueKey.ClearLevelMaxId, 0);
								noConditionFlag = true;
							} else {
								Debug.LogError ("ActivitConfig+JsonReader error: missing '"+ AFEventValueKey.ClearLevelMaxId + "'");
							}
						}
						if (node.HasKey ("collection_stars_count") && node.GetInt("collection_stars_count",0) > 0) {
							popCondition.SetPopupConditionType (ActivityMapData.PopupCondition.ConditionType.CollectionStarsCount);
							popCondition.collectionStarsCount = node.GetInt ("collection_stars_count", 0);
							noConditionFlag = true;
						}

						if (!noConditionFlag) {
							Debug.LogError ("ActivitConfig+JsonReader error: missing popup condition, Please check one of the fields containing 'cleared_level_id' or 'cleared_level_count' or 'collection_stars_count', activity id=" + activityID);
						}

						if (node.HasKey("reward_mails_id"))
						{
							JSONArray mailArray = node["reward_mails_id"] as JSONArray;
							for (int j = 0; j < mailArray.Count; ++j)
							{
								string mailid = mailArray[j].AsString();
								if (!string.IsNullOrEmpty(mailid))
								{
									popCondition.rewardMailsID.Add(mailid);
								}
							}
						}

						if (node.HasKey("frist_popup_picture"))
						{
							popCondition.firstPopupPictureFileName = node.GetString("frist_popup_picture", null);
						}
						if (node.HasKey("frist_reward_mails_id"))
						{
							JSONArray mailArray = node["frist_reward_mails_id"] as JSONArray;
							for (int j = 0; j < mailArray.Count; ++j)
							{
								string mailid = mailArray[j].AsString();
								if (!string.IsNullOrEmpty(mailid))
								{
									popCondition.firstRewardMailsID.Add(mailid);
								}
							}
						}
						if(node.HasKey("direct_popup_reward"))
						{
							JSONArray mailArray = node["direct_popup_reward"] as JSONArray;
							for (int j = 0; j < mailArray.Count; ++j)
							{
								string mailid = mailArray[j].AsString();
								if (!string.IsNullOrEmpty(mailid))
								{
									popCondition.directPopupRewardID.Add(mailid);
								}
							}
						}
						if (node.HasKey("first_direct_popup_reward"))
						{
							JSONArray mailArray = node["first_direct_popup_reward"] as JSONArray;
							for (int j = 0; j < mailArray.Count; ++j)
							{
								string mailid = mailArray[j].AsString();
								if (!string.IsNullOrEmpty(mailid))
								{
									popCondition.firstdirectPopupRewardID.Add(mailid);
								}
							}
						}

						string keyName = popCondition.popupID.ToString();
						// For ranges that start after a serial level, the key has the current
						// local date in yyyy-MM-dd form appended directly after the ID with no
						// separator. Lookups must then use the same day's key.
						if (popCondition.IsPopupConditionType(ActivityMapData.PopupCondition.ConditionType.CleardLevelIDRange) && LevelType.IsSerialLevel(popCondition.clearedLevelIDRangeMin - 1))
						{
							keyName += DateTime.Now.ToString("yyyy-MM-dd");
                        }
						mapData.popupConditions.Add (keyName, popCondition);
					}

				}
				_activityMaps.Add (activityID, mapData);
			}
			// Refreshes eventJumpLevel from the newly loaded map data when CheckActivity has
			// already marked an event map as active.
			if (eventMap) {
				var tmp = GetActivityMapDataByID (currentEventMapId);
				if (tmp != null) {
					eventJumpLevel = tmp.CanJumpLevel;
				} else {
					Debug.LogError ("ActivityConfig check evemt jump map error: can't get map data by event map id=" + currentEventMapId);
				}
			}
		}
		#endregion IActivity

		#region 为了支持活动关卡功能
		/// <summary>
		/// One entry per activity map: its inclusive level ID range, levels per map, free-start
		/// levels stored minus one, and popup conditions keyed by popup ID text.
		/// </summary>
		public class ActivityMapData
		{
			public int ActivityID;
			public int StartLevelID;
			public int EndLevelID;
			public int LevelCountPerMap;
			public bool ShouldHidePuzzle;
			public bool CanJumpLevel;
			public List<int> CanFreeStartLevel = new List<int>();
			public Dictionary<string, PopupCondition> popupConditions = new Dictionary<string, PopupCondition>();
			/// <summary>
			/// Describes when a popup shows and what it grants. Fields left at -1 or empty mean the
			/// JSON did not supply them.
			/// </summary>
			public class PopupCondition
			{
				public enum ConditionType
				{
					None = 0,
					//以下为弹窗条件类型
					ClearedLevelCount = 1, // 目前弹窗条件 cleared_level_count
					CleardLevelIDRange = 2, // cleared_level_id_range
					CollectionStarsCount = 4,


				}

				/// <summary>
				/// A bit set of ConditionType values. 1, 2 and 4 are distinct bits, so several
				/// condition kinds can be held at once.
				/// </summary>
				private int conditionType = (int)ConditionType.None;
				public bool isGetFirstReward = false;
				/// <summary>
				/// Passing None clears every bit. Any other type is OR-ed in, so setting
				/// ClearedLevelCount and then CollectionStarsCount leaves the value 5.
				/// </summary>
				public void SetPopupConditionType(ConditionType type)
				{
					if (type == ConditionType.None)
					{
						conditionType = (int)ConditionType.None;
					}

					conditionType |= (int)type;
                }

				/// <summary>
				/// Tests a single bit. Asking about None returns false, since anything AND 0 is 0.
				/// </summary>
				public bool IsPopupConditionType(ConditionType type)
				{
					return (conditionType & (int)type)!=0;
				}

				public int popupID = -1;

				public int clearedLevelID = -1;
				public int clearedLevelCount = -1;
				public int clearedLevelIDRangeMin = -1;
				public int clearedLevelIDRangeMax = -1;
				public int collectionStarsCount = -1;
				public string popupPictureFileName = string.Empty;
				public List<string> rewardMailsID = new List<string>();
				public string firstPopupPictureFileName = string.Empty;
				public List<string> firstRewardMailsID = new List<string>();
				public List<string> directPopupRewardID = new List<string>();
				public List<string> firstdirectPopupRewardID = new List<string>();
				public string directPopupPictureFileName = string.Empty;
			}

		}
        #endregion

    }

}
