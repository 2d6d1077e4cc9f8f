/*
 * Defines the player's whole saved profile as one contract: per-level progress, currencies and
 * coins, lives and energy timers, rewards, missions, friends, ad and activity bookkeeping, and the
 * puzzle collection. The profile moves as a JSONNode through UpdateNetwork, UpdateLocal,
 * ExportLocal and ExportToNetwork. Per-level results go through SetScore/GetScore and
 * SetStars/GetStars. Balances such as currency and coin have no setter here, so a caller holding
 * only an IUser cannot assign them. The methods that take amounts, HandleCoin, HandleCurrency and
 * ConsumeCoinAndCurrency, each return an EcnomicLawData.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using Pitaya.Services;

namespace TorreDor
{
    public interface IUser
    {
        /// <summary>
        /// Keyed by int with a list of ints per key. The Dictionary indexer throws
        /// KeyNotFoundException for a missing key, so readers should check with TryGetValue or
        /// ContainsKey first.
        /// </summary>
        Dictionary<int ,List<int>> event_drop_bomb_skill_times { get;set;}

        string platform{ get; set; }

        #region profile
        string userName { get; set; }

        string avatar { get; }

        int head { get; set; }

        int firstCurrencyDiscountIndex { get; set; }
        string firstCurrencyDiscountTime { get; set; }

        bool isFirstVisit { get; set; }
        bool isFirstCurrencyDiscount { get; set; }

        bool hasCheckInDay { get; set; }

        int curContinousLoginDay { get; set; }
        bool isFirstContinousLogin { get; set; }

        int checkInCount { get; set; }
        bool popupCheckInContinue { get; set; }
        #endregion

        #region World progress
        /// <summary>
        /// Read-only here, unlike the show and point counters below it, which can be assigned.
        /// </summary>
        int maxLevelIndex { get; }
        int showCurrency{ get; set; }
        int showCoin{ get; set; }
        int friendPoint{ get; set; }
        int avatarHeart{ get; set; }
        int reviveTicket { get; set; }
        int serialVectoryPici { get; set; }

		int serialVectoryCount {get;set;}
        #endregion

        /// <summary>
        /// currency and coin each come with a free part, a bought part and a sum for each, all
        /// read-only. The interface does not say how these combine, so do not assume currency
        /// equals currencyFree plus currencyBuy.
        /// </summary>
        int currency { get; }

        int currencyFreeSum { get; }

        int currencyBuySum { get; }
        int currencyFree { get; }
        int currencyBuy { get; }

        /// <summary>
        /// lives, nextLiveAt and energy are settable ints. The timers are plain ints, not DateTime,
        /// so callers must agree on their unit outside this contract.
        /// </summary>
        int lives { get; set; }

        int nextLiveAt { get; set; }
        int recieve_heart { get; set; }

        int energy { get; set; }

        int coin { get; }

        int coinBuySum { get; }
        int coinFreeSum { get; }
        int coinBuy { get; }
        int coinFree { get; }

        int nextEnergyAt { get; set; }

        int lastMatchAt { get; set; }

        bool hasReceivedInitialCurrency { get; set; }
        bool hasReceivedInitialExtraEnergy { get; set; }

        bool hasSound { get; set; }
        bool hasMusic { get; set; }

        bool hasFullLivesNotification { get; set; }
        bool hasReminderNotifications { get; set; }

        bool isMaxLevelNew { get; set; }
        bool isStarsNew { get; set; }
        bool isStatusNew { get; set; }

        /// <summary>
        /// The list references are get-only, but List&lt;int&gt; is mutable, so callers can still
        /// change stored scores and stars in place. Only eventLevelScores can also be replaced as a
        /// whole.
        /// </summary>
        List<int> levelScores { get; }
        List<int> levelStars { get; }
        List<int> eventLevelStars { get; }

        List<int> eventLevelScores { get; set; }

        Dictionary<int,int> treasureLevelStars{ get;set;}
        Dictionary<int,int> treasureLevelscore{ get;set;}

        List<string> tutorials { get; }

        int newLevelIndex { get; set; }

        int newLevelStars { get; set; }

        int max_lock_level { get; set; }

        /// <summary>
        /// boosts is get-only, so entries are changed on the dictionary itself. timeLimitedBoosts
        /// keeps a list of long values per BoostType.
        /// </summary>
        Dictionary<BoostType, BoostData> boosts { get; }

        Dictionary<BoostType, List<long>> timeLimitedBoosts {get;}

        /// <summary>
        /// Both maps hold string keys and string values, so any time kept in them is text.
        /// </summary>
        Dictionary<string,string>  friend_send_cd{ get; set;}
        Dictionary<string,string>  friend_request_cd{ get; set; }

        string event_awards { get; set; }

        #region data file
        MyPageData myPageData { get; set; }
        GachaData gachaData { get; set; }
        AvatarData avatarData { get; set; }
        MissionData missionData { get; set; }
        KeepOnLineData keepOnlineData { get; set; }
        PayCheckMissionData payCheckMissionData { get; set; }
        TotalCollectMissionData totalCollectMissionData {get;set;}

        ActivityRewardMissionData activityRewardMissionData { get; set; }

        InviteRewardData inviteReward { get; set; }
        Bagpack bagpack { get; set;}

        MiniLevelData miniLevelData { get; set; }

        EventShopData eventShopData { get; set; }

        List<string> localMail { get; set; }
        int reviveTimes { get; set; }
        #endregion

        
        /// <summary>
        /// SetScore and SetStars return a bool that callers can check. The matching getter takes
        /// the same levelNum numbering.
        /// </summary>
        bool SetScore(int levelNum, int score);

        int GetScore(int levelNum);

        /// <summary>
        /// UpdateNetwork takes a JSONNode and hands one back, while UpdateLocal only consumes one.
        /// ExportLocal and ExportToNetwork produce the two outgoing forms.
        /// </summary>
        JSONNode UpdateNetwork(JSONNode data);

        void UpdateLocal(JSONNode data);

        JSONNode ExportLocal();

        JSONNode ExportToNetwork();

        bool SetStars(int levelNum, int stars);

        int GetStars(int levelNum);

        /// <summary>
        /// Depends on an ILevelList supplied by the caller, so it cannot be called before a level
        /// list exists.
        /// </summary>
        void EnsureStars (ILevelList levelList);

        List<FriendData> inviteFriends { get; set; }

        List<FriendData> allFriends { get; set; }

        #region levelmap and MiniHall Rank
        Dictionary<int, IDictionary<long, PlayerScore>> scoreRankDic { get; set; } //键int 类型，值long（uid）PlayerScore(此中PlayerScore为网络中的数据类型)
        #endregion

        #region treasure
        /// <summary>
        /// Two levels of int keys. GetTreasureBoxRewards returns a Dictionary&lt;int,int&gt; of the
        /// same shape as the inner maps for a given treasureBoxID, and SetTreasureBoxReward writes
        /// one rewardID and num pair.
        /// </summary>
        Dictionary<int,Dictionary<int,int>>  treasureLevelData{ get; set; }
        Dictionary<int,int> GetTreasureBoxRewards (int treasureBoxID);
        void SetTreasureBoxReward (int treasureBoxID, int rewardID,int num);
        #endregion

        #region story
        List<string> storyPlayedData { get; set; }
        #endregion
        #region Pitaya
        /// <summary>
        /// itemName and itemAmount are optional and default to an empty string and 0.
        /// HandleCurrency also defaults recharge to false.
        /// </summary>
        EcnomicLawData HandleCoin (int price, int coin, int subCoin = 0, string itemName = "", long itemAmount = 0);

        EcnomicLawData HandleCurrency (int deltaCurrency, bool recharge = false, string itemName = "", long itemAmount = 0);

        /// <summary>
        /// Takes both amounts in one call and returns a single EcnomicLawData, rather than one
        /// result per currency.
        /// </summary>
        EcnomicLawData ConsumeCoinAndCurrency (int consumeCoin, int consumeCurrency);

        #endregion

        int currentMapStartLevel { get; set; }

        long saveVer { get; set; }

        bool isMergered { get; set; }

        bool hasLoginFacebook { get; set; }

        int maxEventLevelIndex { get; }

        /// <summary>
        /// arg defaults to -1 when omitted. Removal takes a mid string, not the key_word used when
        /// adding.
        /// </summary>
        void AddLocalMail (string key_word, int arg = -1);

        void RemoveLocalMail (string mid);

        void Init();

        #region GM
        /// <summary>
        /// Both take raw strings rather than numbers, so any parsing is up to the implementation.
        /// </summary>
        void GMSetLevelStars (string stars);

        void GMSetMaxLevel (string para);

        /// <summary>
        /// Heads and dheads are kept apart, each with its own add method and its own getter
        /// returning a List&lt;int&gt;.
        /// </summary>
        void AddGiftHead (int head_id);

        void AddGiftDHead(int head_id);

        List<int> GetGiftHeadList ();

        List<int> GetGiftDHeadList ();

        #endregion 

        int add_heart_limit { get; set; }

        /// <summary>
        /// A UserFlag can be checked and set, but the interface offers no way to clear it.
        /// IsFirstLuckyBonus and SetFirstLuckyBonus follow the same check-and-set pattern per day.
        /// </summary>
        bool IsSetFlag (UserFlag flag);

        void SetFlag (UserFlag flag);

        bool IsFirstLuckyBonus (int day);

        void SetFirstLuckyBonus (int day);

        int lastStarCount { get; set; }
        int lastScoreCount { get; set; }

        int lastEventStarCount { get; set; }

        int lastEventScoreCount { get; set; }

        int gachaTimes { get; set; }

       

        string officalAcount1 { get; set; }
        string officalAcount2 { get; set; }

        // 有效官方账号记录
        List<string> officialAccouts { get; set; }

        /// <summary>
        /// Each ad slot pairs a time held as a string with an int count: the plain one, _2, _4 and
        /// Gacha.
        /// </summary>
        string lastVedioAdDateTime {get;set;}

        string sendAvatarLogin { get; set; }

        int lastVedioAdTimes {get;set;}

        string lastVedioAdDateTime_2 {get;set;}

        int lastVedioAdTimes_2 {get;set;}

        string lastVedioAdDateTime_4 {get;set;}

        int lastVedioAdTimesGacha {get;set;}

        string lastVedioAdDateTimeGacha {get;set;}

        int lastVedioAdTimes_4 {get;set;}

        /// <summary>
        /// Stored as a long, while mapRewardLevelLastRefreshTime keeps one long per int key.
        /// </summary>
        long lActivityLevelLastRefreshTime { get; set; }

        Dictionary<int, int> listRewardLevelPlayed {get;set;}

        Dictionary<int, long> mapRewardLevelLastRefreshTime {get;set;}

        Dictionary<int,List<string>> mapActivityPopupIDs{get;set;}

        Dictionary<int,List<string>> mapLongChallengeLevelPopopIDs { get; set; }

        string newUserGotLocalMails{get;set;}

		//luckyBag
		List<int> luckyBagHaveGet{get;set;}

		string currentBanner{get;set;}

		List<string> totalBanners{get;set;}

		int GetMaxEventLevel(int startIndex,int maxLevel);

		/// <summary>
		/// 记录INFINITEHEART
		/// </summary>
		List<System.DateTime> infiniteHeartTimeSpan{get;set;}

		//打折钻石礼包记录
		long prevDiamondPackagesShopStartTime{get;set;}

		/// <summary>
		/// Maps int to int. Like most dictionaries here it is settable, so any caller may replace
		/// it as a whole.
		/// </summary>
		Dictionary<int,int> diamondPackagesBuyIDs{get;set;}
		
        //首次打开钻石记录
		long todayFirstOpenDiamondShopTime{ get; set;}
		Dictionary<int, DiceBuffDic.BlessOfGodCornerCharge> blessOfGodCornerProgress { get; set; }
		//登录时间
		string currentLoginInTime{ get; set;}

        Dictionary<int, string> dicMainLineLevelRewarded { get; set; }
        Dictionary<int, List<int>> dicSendAvatarMainLineLevel { get; set; }
        List<int> listSendAvatarNewLevel { get; set; }

		int callBackLastRewardedTime{ get; set;}

		/// <summary>
		/// Read-only companion to the settable nextEnergyAt.
		/// </summary>
		int nextEnergyAtUnchange { get; }

		bool shouldShowCallBack{ get; set;}

        bool shouldShowNewBieActivity { get; set; }
        bool hasShowNewBieActivity { get; set; }

        bool haveOpenedEvaluateView { get; set; }

        Dictionary<string, int> dicLongChallengeLevelProgress { get; set; }

        /// <summary>
        /// Infinite-heart time goes in as int minutes and comes back as System.DateTime, unlike the
        /// string and long times elsewhere in the profile.
        /// </summary>
        bool HasInfiniteHeart ();

		void AddInfiniteHeartEndDateTime (int addMinutes);

		System.DateTime GetInfiniteHeartEndDateTime ();

        System.DateTime GetInfiniteHeartStartDateTime();

        void SetInfiniteHeartStartDateTimeOrClear(int addMinutes);

        /// <summary>
        /// GetSerialLevelState turns a list of level ids into one int. The serial data is a
        /// string-keyed map of int-to-bool maps. It can be read or replaced whole, or updated one
        /// level at a time through SetSerialLevelData.
        /// </summary>
        int GetSerialLevelState (List<int> levels);

        Dictionary<string,Dictionary<int,bool>> GetSerialLevelDic ();
        void SetSerialLevelDic(Dictionary<string,Dictionary<int,bool>> dic);

        void SetSerialLevelData (int levelId,bool isClear);

		bool IsSerialLevelClear (int levelID);

        bool IsFirstSerialLevelClear(int levelID);

        int GetRewardLevelPlayedTimes(int levelID);

        /// <summary>
        /// 记录 官方
        /// </summary>
        void AddOfficialRewardReady(string mid, string date);

        /// <summary>
        /// Takes no arguments, while AddOfficialRewardReady takes a mid and a date.
        /// </summary>
        void RemoveOfficialRewardReady();

        string officialRankReward { get; set; }

        int officialRankDayrecord { get; set; }

        /// <summary>
        /// Reachable both as a property and through GetCurrentOfficialRankActivity and
        /// SetCurrentOfficialRankActivity.
        /// </summary>
        IActivity currentOfficialRankActivity { get; set; }

        IActivity GetCurrentOfficialRankActivity();

        void SetCurrentOfficialRankActivity(IActivity activity);

        /// <summary>
        /// Both calls are keyed by a date string, so the same string format must be used on both
        /// sides.
        /// </summary>
        void GetOfficialRankReward(string date);

        bool HaveGetOfficialRankReward(string date);
        /// <summary>
        /// Each takes an activity id and a count.
        /// </summary>
        void AddEventSkillTimes(int activityid, int count);
        void AddEventBombTimes(int activityid, int count);
        void AddEventDropTimes(int activityid, int count);

        #region 积木
        bool hasPuzzleNew { get; set; }

        bool hasMainPuzzleNew { get; set; }

        int newPicId { get; set; }

        /// <summary>
        /// The references cannot be replaced, though the List&lt;int&gt; contents can change in
        /// place.
        /// </summary>
        List<int> puzzleNew { get; }

        List<int> puzzleNewMain { get; }

        /// <summary>
        /// pages defaults to 5 when omitted, so TotalPuzzlePicOfBook(3) means
        /// TotalPuzzlePicOfBook(3, 5).
        /// </summary>
        int TotalPuzzlePicOfBook(int book, int pages = 5);

        int TotalPuzzlePicOfPage(int pageId);

        List<int> GetPicListOfPage(int pageId);

        void AddPuzzlePic(int picId);

        void AddPuzzlePicMain(int id);

        bool IsGetPuzzlePic(int picId);

        /// <summary>
        /// Overload that addresses a picture by book, page and index instead of by picId.
        /// </summary>
        bool IsGetPuzzlePic(int book, int page, int index);

        bool HasNewOfBook(int bookId);

        bool HasNewOfPage(int pageId);

        bool HasPuzzleNew(int id);

        void RemovePuzzleNew(int picId);

        void SavePlayerPrefs();

        void AddPuzzleNew(int id);

        void AddPuzzleAward(int id);

        bool HasPuzzleAward(int id);

        void RemovePuzzleAward(int id);

        void RemoveMainPuzzleNew(int id);

        /// <summary>
        /// A page can be marked shared, but the interface offers no way to unmark it.
        /// </summary>
        bool IsPageShare(int pageId);

        void SetPageShare(int pageId);

        bool HasSharePuzzleAward();

        bool HasBookSharePuzzleAward(int bookID);

        bool HasPageSharePuzzleAward(int bookID, int pageID);
        #endregion
    }
}
