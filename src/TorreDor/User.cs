/*
 * The player's profile, the IUser bound for the whole app. UserBase keeps the main and event level
 * scores; User adds everything else: stars, currencies and coins, lives and energy, boosts, the
 * data files (gacha, avatars, missions, ...), mail, friends, activity bookkeeping and the puzzle
 * collection.
 *
 * Saving: ExportToNetwork builds the profile node (one key a value, named after the property; the
 * data files each under their own key, as their Export gives them) and ExportLocal adds the
 * settings that stay on the device (sound, music, notifications, the running match). Each save to
 * disk raises saveVer, which decides save conflicts (UserDataMergeHandler). UpdateData reads a
 * profile node back as it is, UpdateNetwork first lets the merge handler pick the local or the
 * given profile, and UpdateLocal also reads the device settings. A key missing from the node
 * leaves its value as it was. The puzzle "new" markers are device hints kept in PlayerPrefs
 * (SavePlayerPrefs) and read back with the local save.
 *
 * Currency (diamonds) and coins each have a free and a bought part. Currency from a store
 * purchase is bought, any other gain is free; coins paid for with currency are bought, any other
 * coins free. Spending takes the free part first. The *Sum values count everything ever gained.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Foundation.Json;
using Alsanor.Foundation.Json.Mutable;
using Alsanor.Foundation.Json.Encoding.JsonFx;
using Pitaya.Services;

namespace TorreDor
{
    /// <summary>
    /// Holds the player's progress in memory and changes it through a few paths: level results are
    /// routed by LevelType either to a main or event list, indexed from the level number, or to a
    /// dictionary per level kind. HandleCoin, HandleCurrency and ConsumeCoinAndCurrency move the
    /// balances and return the figures before and after as EcnomicLawData. The other regions keep
    /// small lookups for treasure boxes, serial days, unlimited lives, rank rewards, event counters
    /// and the puzzle book. The constructor runs Init, so a new object has every collection and a
    /// value for every BoostType. A saved field has to appear in Init, ExportToNetwork and
    /// UpdateData under one key, because UpdateData keeps the current value when its key is absent.
    /// UpdateLocal reads the device save and then replaces the puzzle markers from PlayerPrefs,
    /// which SavePlayerPrefs writes on its own, apart from ExportLocal.
    /// </summary>
    public class User : UserBase, IUser
    {
        /// <summary>
        /// Keys under which SavePlayerPrefs and LoadPlayerPrefs keep the puzzle markers and
        /// newPicId on the device; none of these values goes into either export node.
        /// </summary>
        private const string PREFS_PUZZLE_NEW = "puzzleNew";
        private const string PREFS_PUZZLE_NEW_MAIN = "puzzleNewMain";
        private const string PREFS_NEW_PIC_ID = "newPicId";

        /// <summary>
        /// A page counts as complete once it holds this many collected pictures, and only then can
        /// CanSharePage offer its share gift.
        /// </summary>
        private const int PICS_PER_PAGE = 4;

        // event_drop_bomb_skill_times holds three counters per activity, in this order.
        private const int EVENT_DROP_TIMES = 0;
        private const int EVENT_BOMB_TIMES = 1;
        /// <summary>
        /// AddEventTimes pads each activity's list up to this index, so all three slots exist
        /// before any one of them is added to.
        /// </summary>
        private const int EVENT_SKILL_TIMES = 2;

        /// <summary>
        /// Bit set of UserFlag values, saved under "flags". SetFlag only adds bits and IsSetFlag
        /// tests them; apart from Init and UpdateData, nothing here clears a bit.
        /// </summary>
        private int _flags;
        /// <summary>
        /// The day number given to the last SetFirstLuckyBonus. Init sets -1, so every day counts
        /// as unused until one is stored. Saved as "luckyBonusDay".
        /// </summary>
        private int _luckyBonusDay;
        /// <summary>
        /// Gift head ids, each kept once by AddGiftHead and saved as "giftHeads"; the list below
        /// works the same way through AddGiftDHead and "giftDHeads".
        /// </summary>
        private List<int> _giftHeads;
        private List<int> _giftDHeads;
        /// <summary>
        /// The days whose official rank reward has been received, each kept once by
        /// GetOfficialRankReward; saved as "officialRankRewardDates".
        /// </summary>
        private List<string> _officialRankRewardDates;
        /// <summary>
        /// Collected picture ids (book * 100 + page * 10 + index), each kept once. Page and book
        /// totals are counted from this list on every call and are never stored.
        /// </summary>
        private List<int> _puzzlePics;
        /// <summary>
        /// Page and book clear rewards still to collect, with ids in the same form as the markers
        /// in puzzleNew; AddPuzzleAward adds to it and RemovePuzzleAward takes from it.
        /// </summary>
        private List<int> _puzzleAwards;
        /// <summary>
        /// Page ids already shared. CanSharePage checks this list, so each page's share gift is
        /// offered only until SetPageShare records the page.
        /// </summary>
        private List<int> _sharedPages;

        public User()
        {
            // Init runs before any update reads data into the object, so every collection, data
            // file and BoostType entry already exists when UpdateData writes into or over it.
            Init();
        }

        /// <summary>
        /// Per activity id, three counters indexed by EVENT_DROP_TIMES, EVENT_BOMB_TIMES and
        /// EVENT_SKILL_TIMES. A list read from a save may be shorter and is padded the next time
        /// AddEventTimes runs for that activity.
        /// </summary>
        public Dictionary<int, List<int>> event_drop_bomb_skill_times { get; set; }

        public string platform { get; set; }

        #region profile
        public string userName { get; set; }

        /// <summary>
        /// The head number as text: head 1, the value Init sets, gives "1".
        /// </summary>
        public string avatar
        {
            get { return head.ToString(); }
        }

        public int head { get; set; }

        public int firstCurrencyDiscountIndex { get; set; }
        public string firstCurrencyDiscountTime { get; set; }

        public bool isFirstVisit { get; set; }
        public bool isFirstCurrencyDiscount { get; set; }

        public bool hasCheckInDay { get; set; }

        public int curContinousLoginDay { get; set; }
        public bool isFirstContinousLogin { get; set; }

        public int checkInCount { get; set; }
        public bool popupCheckInContinue { get; set; }
        #endregion

        #region World progress
        /// <summary>
        /// Neither export writes showCurrency or showCoin and UpdateData does not read them, so
        /// after Init they stay 0 until something assigns them.
        /// </summary>
        public int showCurrency { get; set; }
        public int showCoin { get; set; }
        public int friendPoint { get; set; }
        public int avatarHeart { get; set; }
        public int reviveTicket { get; set; }
        public int serialVectoryPici { get; set; }
        public int serialVectoryCount { get; set; }
        #endregion

        #region currencies
        /// <summary>
        /// Free plus bought: 30 free and 12 bought give 42. The parts have private setters, so only
        /// Init, UpdateData and the balance methods below change them.
        /// </summary>
        public int currency
        {
            get { return currencyFree + currencyBuy; }
        }

        /// <summary>
        /// The four Sum values only grow in normal play: HandleCurrency and AddCoin add to them on
        /// gains, and SpendCurrency and SpendCoin never touch them. Init and UpdateData are the
        /// only other places that set them.
        /// </summary>
        public int currencyFreeSum { get; private set; }
        public int currencyBuySum { get; private set; }
        public int currencyFree { get; private set; }
        public int currencyBuy { get; private set; }

        /// <summary>
        /// Same rule as currency: coinFree plus coinBuy, and spending through SpendCoin takes the
        /// free part first.
        /// </summary>
        public int coin
        {
            get { return coinFree + coinBuy; }
        }

        public int coinBuySum { get; private set; }
        public int coinFreeSum { get; private set; }
        public int coinBuy { get; private set; }
        public int coinFree { get; private set; }
        #endregion

        public int lives { get; set; }
        public int nextLiveAt { get; set; }
        public int recieve_heart { get; set; }
        public int energy { get; set; }
        public int nextEnergyAt { get; set; }

        /// <summary>
        /// nextEnergyAt as the local save had it when it was read; 0 for a player without one.
        /// </summary>
        public int nextEnergyAtUnchange { get; private set; }

        /// <summary>
        /// Kept only in the local save: ExportLocal writes it and UpdateLocal reads it, while the
        /// network node leaves it out.
        /// </summary>
        public int lastMatchAt { get; set; }

        public bool hasReceivedInitialCurrency { get; set; }
        public bool hasReceivedInitialExtraEnergy { get; set; }

        /// <summary>
        /// These four settings belong to the device. Only ExportLocal writes them and only
        /// UpdateLocal reads them, so UpdateNetwork leaves them as they were.
        /// </summary>
        public bool hasSound { get; set; }
        public bool hasMusic { get; set; }

        public bool hasFullLivesNotification { get; set; }
        public bool hasReminderNotifications { get; set; }

        /// <summary>
        /// SetStars assigns isStarsNew on every call, true or false, from whether that call raised
        /// the stars. Neither export keeps isStarsNew or isStatusNew.
        /// </summary>
        public bool isStarsNew { get; set; }
        public bool isStatusNew { get; set; }

        /// <summary>
        /// Main level stars, at the index ToMainIndex gives. The list may be shorter than
        /// levelScores until SetStars or EnsureStars pads it, and GetStars returns 0 past its end.
        /// </summary>
        public List<int> levelStars { get; private set; }
        public List<int> eventLevelStars { get; private set; }

        public List<string> tutorials { get; private set; }

        /// <summary>
        /// newLevelIndex and newLevelStars are left out of both exports and UpdateData;
        /// max_lock_level is saved and read back.
        /// </summary>
        public int newLevelIndex { get; set; }
        public int newLevelStars { get; set; }
        public int max_lock_level { get; set; }

        /// <summary>
        /// Holds an entry for every BoostType, so callers can index it directly.
        /// </summary>
        public Dictionary<BoostType, BoostData> boosts { get; private set; }

        /// <summary>
        /// The expiry times (server seconds) of the time-limited boosts held, with a list for every
        /// BoostType.
        /// </summary>
        public Dictionary<BoostType, List<long>> timeLimitedBoosts { get; private set; }

        public Dictionary<string, string> friend_send_cd { get; set; }
        public Dictionary<string, string> friend_request_cd { get; set; }

        public string event_awards { get; set; }

        #region data file
        public MyPageData myPageData { get; set; }
        public GachaData gachaData { get; set; }
        public AvatarData avatarData { get; set; }
        public MissionData missionData { get; set; }
        public KeepOnLineData keepOnlineData { get; set; }
        public PayCheckMissionData payCheckMissionData { get; set; }
        public TotalCollectMissionData totalCollectMissionData { get; set; }
        public ActivityRewardMissionData activityRewardMissionData { get; set; }
        public InviteRewardData inviteReward { get; set; }
        public Bagpack bagpack { get; set; }
        public MiniLevelData miniLevelData { get; set; }
        public EventShopData eventShopData { get; set; }

        /// <summary>
        /// Local mail ids, "key&amp;time" or "key&amp;time&amp;count" (see AddLocalMail).
        /// </summary>
        public List<string> localMail { get; set; }
        public int reviveTimes { get; set; }
        #endregion

        /// <summary>
        /// Neither export writes inviteFriends, allFriends or scoreRankDic, and UpdateData does not
        /// read them; Init gives each an empty collection.
        /// </summary>
        public List<FriendData> inviteFriends { get; set; }
        public List<FriendData> allFriends { get; set; }

        public Dictionary<int, IDictionary<long, PlayerScore>> scoreRankDic { get; set; }

        /// <summary>
        /// Treasure box id to (reward id to times received).
        /// </summary>
        public Dictionary<int, Dictionary<int, int>> treasureLevelData { get; set; }

        public List<string> storyPlayedData { get; set; }

        public int currentMapStartLevel { get; set; }

        /// <summary>
        /// ExportLocal adds one to saveVer before it builds the node, so a local save carries the
        /// new number. UpdateData takes whatever number the node it reads holds.
        /// </summary>
        public long saveVer { get; set; }

        /// <summary>
        /// True once this profile has been merged with the network copy; until then a save
        /// conflict always takes the other copy.
        /// </summary>
        public bool isMergered { get; set; }

        public bool hasLoginFacebook { get; set; }

        /// <summary>
        /// The length of eventLevelScores, so 12 stored event scores give 12. It does not look at
        /// eventLevelStars, which is padded on its own and may differ in length.
        /// </summary>
        public int maxEventLevelIndex
        {
            get { return eventLevelScores.Count; }
        }

        public int add_heart_limit { get; set; }

        /// <summary>
        /// UpdateData sets lastStarCount and lastEventStarCount to the list lengths it read;
        /// neither export writes them.
        /// </summary>
        public int lastStarCount { get; set; }
        public int lastEventStarCount { get; set; }

        public int gachaTimes { get; set; }

        public string officalAcount1 { get; set; }
        public string officalAcount2 { get; set; }
        public List<string> officialAccouts { get; set; }

        public string lastVedioAdDateTime { get; set; }
        public string sendAvatarLogin { get; set; }
        public int lastVedioAdTimes { get; set; }
        public string lastVedioAdDateTime_2 { get; set; }
        public int lastVedioAdTimes_2 { get; set; }
        public string lastVedioAdDateTime_4 { get; set; }
        public int lastVedioAdTimesGacha { get; set; }
        public string lastVedioAdDateTimeGacha { get; set; }
        public int lastVedioAdTimes_4 { get; set; }

        public long lActivityLevelLastRefreshTime { get; set; }
        public Dictionary<int, int> listRewardLevelPlayed { get; set; }
        public Dictionary<int, long> mapRewardLevelLastRefreshTime { get; set; }
        public Dictionary<int, List<string>> mapActivityPopupIDs { get; set; }
        public Dictionary<int, List<string>> mapLongChallengeLevelPopopIDs { get; set; }

        /// <summary>
        /// The new-player local mail keys already received, each followed by ';'.
        /// </summary>
        public string newUserGotLocalMails { get; set; }

        public List<int> luckyBagHaveGet { get; set; }

        public string currentBanner { get; set; }
        public List<string> totalBanners { get; set; }

        /// <summary>
        /// Empty, or the start and the end of the unlimited lives.
        /// </summary>
        public List<DateTime> infiniteHeartTimeSpan { get; set; }

        public long prevDiamondPackagesShopStartTime { get; set; }
        public Dictionary<int, int> diamondPackagesBuyIDs { get; set; }
        public long todayFirstOpenDiamondShopTime { get; set; }
        public Dictionary<int, DiceBuffDic.BlessOfGodCornerCharge> blessOfGodCornerProgress { get; set; }
        public string currentLoginInTime { get; set; }

        public Dictionary<int, string> dicMainLineLevelRewarded { get; set; }
        public Dictionary<int, List<int>> dicSendAvatarMainLineLevel { get; set; }
        public List<int> listSendAvatarNewLevel { get; set; }

        public int callBackLastRewardedTime { get; set; }
        /// <summary>
        /// shouldShowCallBack and shouldShowNewBieActivity are not saved, unlike
        /// hasShowNewBieActivity and haveOpenedEvaluateView, which both exports include.
        /// </summary>
        public bool shouldShowCallBack { get; set; }
        public bool shouldShowNewBieActivity { get; set; }
        public bool hasShowNewBieActivity { get; set; }
        public bool haveOpenedEvaluateView { get; set; }

        public Dictionary<string, int> dicLongChallengeLevelProgress { get; set; }

        /// <summary>
        /// "mail ids&amp;yyyyMMdd": the rank reward mails and the day they are due, or empty.
        /// </summary>
        public string officialRankReward { get; set; }
        public int officialRankDayrecord { get; set; }
        /// <summary>
        /// Exported only when not null. UpdateData builds a new Activity only when the node has
        /// this key, so a node without it leaves the current activity in place rather than clearing
        /// it.
        /// </summary>
        public IActivity currentOfficialRankActivity { get; set; }

        #region puzzle
        /// <summary>
        /// The Add methods set these flags to true. RemoveMainPuzzleNew, RemovePuzzleNew and
        /// LoadPlayerPrefs recompute them from whether the lists still hold anything.
        /// </summary>
        public bool hasPuzzleNew { get; set; }
        public bool hasMainPuzzleNew { get; set; }
        /// <summary>
        /// Kept only in PlayerPrefs through SavePlayerPrefs and LoadPlayerPrefs, and set nowhere
        /// else in this class.
        /// </summary>
        public int newPicId { get; set; }

        /// <summary>
        /// Pictures, page clears (2000 + page) and book clears (1000 + book) not looked at yet.
        /// </summary>
        public List<int> puzzleNew { get; private set; }

        /// <summary>
        /// The same for the pictures of the main line missions.
        /// </summary>
        public List<int> puzzleNewMain { get; private set; }
        #endregion

        /// <summary>
        /// Resets the profile to a new player's.
        /// </summary>
        public void Init()
        {
            // Init also gives the UserBase level lists and dictionaries new empty objects, so a
            // profile reset with Init starts with no level results.
            levelScores = new List<int>();
            eventLevelScores = new List<int>();
            levelStars = new List<int>();
            eventLevelStars = new List<int>();
            serialLevelStars = new Dictionary<int, int>();
            serialLevelScore = new Dictionary<int, int>();
            treasureLevelStars = new Dictionary<int, int>();
            treasureLevelscore = new Dictionary<int, int>();
            eventSpecialLevelStars = new Dictionary<int, int>();
            eventSpecialLevelscore = new Dictionary<int, int>();
            eventLongChallengeLevelStars = new Dictionary<int, int>();
            eventLongChallengeLevelScore = new Dictionary<int, int>();
            serialLevelState = new Dictionary<string, Dictionary<int, bool>>();
            isMaxLevelNew = false;
            isStarsNew = false;
            isStatusNew = false;

            event_drop_bomb_skill_times = new Dictionary<int, List<int>>();
            platform = "";
            userName = "";
            // A new player starts with head 1 and is marked as a first visit with the first
            // currency discount still open.
            head = 1;
            firstCurrencyDiscountIndex = 0;
            firstCurrencyDiscountTime = "";
            isFirstVisit = true;
            isFirstCurrencyDiscount = true;
            hasCheckInDay = false;
            curContinousLoginDay = 0;
            isFirstContinousLogin = false;
            checkInCount = 0;
            popupCheckInContinue = false;

            showCurrency = 0;
            showCoin = 0;
            friendPoint = 0;
            avatarHeart = 0;
            reviveTicket = 0;
            serialVectoryPici = 0;
            serialVectoryCount = 0;

            currencyFree = 0;
            currencyBuy = 0;
            currencyFreeSum = 0;
            currencyBuySum = 0;
            coinFree = 0;
            coinBuy = 0;
            coinFreeSum = 0;
            coinBuySum = 0;

            // A new player starts with no lives, five energy and recieve_heart 1.
            // nextEnergyAtUnchange goes back to 0, the value a player without a local save has.
            lives = 0;
            nextLiveAt = 0;
            recieve_heart = 1;
            energy = 5;
            nextEnergyAt = 0;
            nextEnergyAtUnchange = 0;
            lastMatchAt = 0;
            hasReceivedInitialCurrency = false;
            hasReceivedInitialExtraEnergy = false;
            // Sound, music and both notification settings start on. They are device settings, so
            // only UpdateLocal can turn them off again from a save.
            hasSound = true;
            hasMusic = true;
            hasFullLivesNotification = true;
            hasReminderNotifications = true;

            tutorials = new List<string>();
            newLevelIndex = 0;
            newLevelStars = 0;
            max_lock_level = 0;

            // The dictionaries are made empty and then filled by EnsureBoostEntries, so indexing
            // boosts or timeLimitedBoosts with any BoostType works right after Init.
            boosts = new Dictionary<BoostType, BoostData>();
            timeLimitedBoosts = new Dictionary<BoostType, List<long>>();
            EnsureBoostEntries();
            friend_send_cd = new Dictionary<string, string>();
            friend_request_cd = new Dictionary<string, string>();
            event_awards = "";

            // UpdateData calls Update on these same objects instead of replacing them, so each
            // must exist before the first update.
            myPageData = new MyPageData();
            gachaData = new GachaData();
            avatarData = new AvatarData();
            missionData = new MissionData();
            keepOnlineData = new KeepOnLineData();
            payCheckMissionData = new PayCheckMissionData();
            totalCollectMissionData = new TotalCollectMissionData();
            activityRewardMissionData = new ActivityRewardMissionData();
            inviteReward = new InviteRewardData();
            bagpack = new Bagpack();
            miniLevelData = new MiniLevelData();
            eventShopData = new EventShopData();
            localMail = new List<string>();
            reviveTimes = 0;

            inviteFriends = new List<FriendData>();
            allFriends = new List<FriendData>();
            scoreRankDic = new Dictionary<int, IDictionary<long, PlayerScore>>();
            treasureLevelData = new Dictionary<int, Dictionary<int, int>>();
            storyPlayedData = new List<string>();
            currentMapStartLevel = 0;
            saveVer = 0;
            isMergered = false;
            hasLoginFacebook = false;
            add_heart_limit = 0;
            // Clears every flag and marks no lucky bonus day as used; both values are saved, so a
            // later export carries the reset.
            _flags = 0;
            _luckyBonusDay = -1;
            _giftHeads = new List<int>();
            _giftDHeads = new List<int>();

            lastStarCount = 0;
            lastScoreCount = 0;
            lastEventStarCount = 0;
            lastEventScoreCount = 0;
            gachaTimes = 0;

            officalAcount1 = "";
            officalAcount2 = "";
            officialAccouts = new List<string>();
            lastVedioAdDateTime = "";
            sendAvatarLogin = "";
            lastVedioAdTimes = 0;
            lastVedioAdDateTime_2 = "";
            lastVedioAdTimes_2 = 0;
            lastVedioAdDateTime_4 = "";
            lastVedioAdTimesGacha = 0;
            lastVedioAdDateTimeGacha = "";
            lastVedioAdTimes_4 = 0;

            lActivityLevelLastRefreshTime = 0;
            listRewardLevelPlayed = new Dictionary<int, int>();
            mapRewardLevelLastRefreshTime = new Dictionary<int, long>();
            mapActivityPopupIDs = new Dictionary<int, List<string>>();
            mapLongChallengeLevelPopopIDs = new Dictionary<int, List<string>>();
            newUserGotLocalMails = "";
            luckyBagHaveGet = new List<int>();
            currentBanner = "";
            totalBanners = new List<string>();
            infiniteHeartTimeSpan = new List<DateTime>();
            prevDiamondPackagesShopStartTime = 0;
            diamondPackagesBuyIDs = new Dictionary<int, int>();
            todayFirstOpenDiamondShopTime = 0;
            blessOfGodCornerProgress = new Dictionary<int, DiceBuffDic.BlessOfGodCornerCharge>();
            currentLoginInTime = "";
            dicMainLineLevelRewarded = new Dictionary<int, string>();
            dicSendAvatarMainLineLevel = new Dictionary<int, List<int>>();
            listSendAvatarNewLevel = new List<int>();
            callBackLastRewardedTime = 0;
            shouldShowCallBack = false;
            shouldShowNewBieActivity = false;
            hasShowNewBieActivity = false;
            haveOpenedEvaluateView = false;
            dicLongChallengeLevelProgress = new Dictionary<string, int>();

            officialRankReward = "";
            // The rank record starts at -1 rather than 0, and the received-days list starts empty.
            officialRankDayrecord = -1;
            _officialRankRewardDates = new List<string>();
            currentOfficialRankActivity = null;

            // Clears the puzzle markers in memory only; the PlayerPrefs copies stay, and the next
            // UpdateLocal reads them back through LoadPlayerPrefs.
            hasPuzzleNew = false;
            hasMainPuzzleNew = false;
            newPicId = 0;
            puzzleNew = new List<int>();
            puzzleNewMain = new List<int>();
            _puzzlePics = new List<int>();
            _puzzleAwards = new List<int>();
            _sharedPages = new List<int>();
        }

        /// <summary>
        /// Gives every BoostType an entry in both dictionaries when it is missing or null, and
        /// leaves existing entries alone. Init calls it on empty dictionaries; UpdateData calls it
        /// after replacing timeLimitedBoosts with the read one, which may lack some types or hold
        /// null lists.
        /// </summary>
        private void EnsureBoostEntries()
        {
            foreach (BoostType type in Enum.GetValues(typeof(BoostType)))
            {
                if (!boosts.ContainsKey(type) || boosts[type] == null)
                {
                    boosts[type] = new BoostData();
                }
                if (!timeLimitedBoosts.ContainsKey(type) || timeLimitedBoosts[type] == null)
                {
                    timeLimitedBoosts[type] = new List<long>();
                }
            }
        }

        #region scores and stars
        /// <summary>
        /// Keeps the better score; true when the score is a new best. Level numbers are sorted as
        /// GetScore does; test levels (LevelType Test) are not kept.
        /// </summary>
        public bool SetScore(int levelNum, int score)
        {
            // The checks run in this order and the first match decides. Event levels go to
            // UserBase's SetEventScore with the base removed, so EVENT_BASE_LEVEL + 7 arrives as
            // 7.
            if (LevelType.IsEventLevel(levelNum))
                return SetEventScore(levelNum - LevelType.EVENT_BASE_LEVEL, score);
            if (LevelType.IsTreasureLevel(levelNum))
                return SetLevelDataBase(treasureLevelscore, levelNum, score);
            if (LevelType.IsEventSpecialLevel(levelNum))
                return SetLevelDataBase(eventSpecialLevelscore, levelNum, score);
            if (LevelType.IsSerialLevel(levelNum))
                return SetLevelDataBase(serialLevelScore, levelNum, score);
            if (LevelType.IsLongChallengeLevel(levelNum))
                return SetLevelDataBase(eventLongChallengeLevelScore, levelNum, score);
            // Test levels never record a score, and the call returns false for them.
            if (LevelType.GetLevelType(levelNum) == LevelType.TypeID.Test)
                return false;

            // levelScores is indexed right after EnsureScoreEntry(index), which has to leave the
            // list long enough to hold that index.
            int index = ToMainIndex(levelNum);
            EnsureScoreEntry(index);
            // The comparison is strict: with 500 stored, another 500 returns false and changes
            // nothing, while 501 is stored and returns true.
            bool newHighScore = levelScores[index] < score;
            if (newHighScore)
            {
                levelScores[index] = score;
            }
            return newHighScore;
        }

        /// <summary>
        /// Keeps the better star count; true (and isStarsNew) when it is more than before.
        /// </summary>
        public bool SetStars(int levelNum, int stars)
        {
            bool newStars;
            if (LevelType.IsEventLevel(levelNum))
            {
                int index = ToEventIndex(levelNum);
                // Pads with zeros up to the index: index 4 with two stored entries adds three, the
                // last of which is then compared.
                while (eventLevelStars.Count < index + 1)
                {
                    eventLevelStars.Add(0);
                }
                newStars = eventLevelStars[index] < stars;
                if (newStars)
                {
                    eventLevelStars[index] = stars;
                }
            }
            else if (LevelType.IsTreasureLevel(levelNum))
                newStars = SetLevelDataBase(treasureLevelStars, levelNum, stars);
            else if (LevelType.IsEventSpecialLevel(levelNum))
                newStars = SetLevelDataBase(eventSpecialLevelStars, levelNum, stars);
            else if (LevelType.IsSerialLevel(levelNum))
                newStars = SetLevelDataBase(serialLevelStars, levelNum, stars);
            else if (LevelType.IsLongChallengeLevel(levelNum))
                newStars = SetLevelDataBase(eventLongChallengeLevelStars, levelNum, stars);
            else if (LevelType.GetLevelType(levelNum) == LevelType.TypeID.Test)
                newStars = false;
            else
            {
                int index = ToMainIndex(levelNum);
                // Also makes sure a score entry exists for the level, so a level given stars has a
                // slot in levelScores as well.
                EnsureScoreEntry(index);
                // Pads levelStars with zeros, as the event branch does, so levelStars[index] is in
                // range.
                while (levelStars.Count < index + 1)
                {
                    levelStars.Add(0);
                }
                newStars = levelStars[index] < stars;
                if (newStars)
                {
                    levelStars[index] = stars;
                }
            }
            // Assigned on every call, so a later call that does not raise the stars turns
            // isStarsNew off again.
            isStarsNew = newStars;
            return newStars;
        }

        /// <summary>
        /// The read counterpart of SetStars, using the same routing; a level with nothing stored
        /// gets 0.
        /// </summary>
        public int GetStars(int levelNum)
        {
            if (LevelType.IsEventLevel(levelNum))
            {
                int index = ToEventIndex(levelNum);
                // An index past the end of the list means no stars yet, so the result is 0 instead
                // of an exception.
                return index < eventLevelStars.Count ? eventLevelStars[index] : 0;
            }
            if (LevelType.IsTreasureLevel(levelNum))
                return GetLevelDataBase(treasureLevelStars, levelNum);
            if (LevelType.IsEventSpecialLevel(levelNum))
                return GetLevelDataBase(eventSpecialLevelStars, levelNum);
            if (LevelType.IsSerialLevel(levelNum))
                return GetLevelDataBase(serialLevelStars, levelNum);
            if (LevelType.IsLongChallengeLevel(levelNum))
                return GetLevelDataBase(eventLongChallengeLevelStars, levelNum);

            int mainIndex = ToMainIndex(levelNum);
            return mainIndex < levelStars.Count ? levelStars[mainIndex] : 0;
        }

        // Main levels from 10000 on follow the first 1000 in the lists, as in GetScore.
        private static int ToMainIndex(int levelNum)
        {
            // 37 stays 37; 10000 becomes 1000 and 10005 becomes 1005, so those levels follow the
            // first thousand slots of the lists.
            return levelNum >= 10000 ? levelNum - 9000 : levelNum;
        }

        // Event levels count from EVENT_BASE_LEVEL, those from 11000 on from 10000 less, as in
        // GetEventScore.
        private static int ToEventIndex(int levelNum)
        {
            // EVENT_BASE_LEVEL + 12 gives 12; EVENT_BASE_LEVEL + 11003 gives 1003.
            int index = levelNum - LevelType.EVENT_BASE_LEVEL;
            return index >= 11000 ? index - 10000 : index;
        }

        /// <summary>
        /// Gives every played main level its stars: a level whose stars are missing or below what
        /// its score earns with the current thresholds gets that many. Stars never go down.
        /// </summary>
        public void EnsureStars(ILevelList levelList)
        {
            // Indexes the level list by number for the loop below; a number listed twice keeps the
            // level listed last.
            var levelsByNum = new Dictionary<int, ILevel>();
            foreach (ILevel level in levelList.levels)
            {
                levelsByNum[level.levelNum] = level;
            }
            // Pads the star list to the score list's length, so every scored index can be written.
            while (levelStars.Count < levelScores.Count)
            {
                levelStars.Add(0);
            }
            for (int i = 0; i < levelScores.Count; i++)
            {
                int score = levelScores[i];
                ILevel level;
                // Turns a list index back into a level number: index 4 is level 5, and index 1000
                // is level 10001.
                int levelNum = (i >= 1000 ? i + 9000 : i) + 1;
                // Entries with a score of 0 or less and levels missing from the list are skipped
                // and keep their stars.
                if (score <= 0 || !levelsByNum.TryGetValue(levelNum, out level))
                {
                    continue;
                }
                int stars = level.GetStarsForScore(score);
                // Stars are only raised: a level stored with 3 stars whose score now earns 2 keeps
                // 3.
                if (stars > levelStars[i])
                {
                    levelStars[i] = stars;
                }
            }
        }

        /// <summary>
        /// The first event level from startIndex (a level number) that has no stars, looking at
        /// most maxLevel levels; startIndex + maxLevel when all of them have stars.
        /// </summary>
        public int GetMaxEventLevel(int startIndex, int maxLevel)
        {
            // With maxLevel 3 from S and stars only on S and S + 1, the result is S + 2. maxLevel
            // 0 or less returns startIndex without looking at any level.
            for (int i = 0; i < maxLevel; i++)
            {
                if (GetStars(startIndex + i) <= 0)
                {
                    return startIndex + i;
                }
            }
            return startIndex + maxLevel;
        }
        #endregion

        #region save and load
        /// <summary>
        /// Builds on the node UserBase returns. Every key added here has to match the key
        /// UpdateData reads; several differ from the field name: is_merger, flags, luckyBonusDay,
        /// giftHeads, giftDHeads, officialRankRewardDates, puzzlePics, puzzleAwards and
        /// sharedPages.
        /// </summary>
        public override JSONNode ExportToNetwork()
        {
            JSONNode node = base.ExportToNetwork();

            node.Add("levelStars", levelStars);
            node.Add("eventLevelStars", eventLevelStars);
            node.Add("serialLevelStars", serialLevelStars);
            node.Add("serialLevelScore", serialLevelScore);
            node.Add("treasureLevelStars", treasureLevelStars);
            node.Add("treasureLevelscore", treasureLevelscore);
            node.Add("eventSpecialLevelStars", eventSpecialLevelStars);
            node.Add("eventSpecialLevelscore", eventSpecialLevelscore);
            node.Add("eventLongChallengeLevelStars", eventLongChallengeLevelStars);
            node.Add("eventLongChallengeLevelScore", eventLongChallengeLevelScore);
            node.Add("serialLevelState", serialLevelState);

            node.Add("saveVer", saveVer);
            node.Add("is_merger", isMergered);
            node.Add("event_drop_bomb_skill_times", event_drop_bomb_skill_times);
            node.Add("platform", platform);
            node.Add("userName", userName);
            node.Add("head", head);
            node.Add("firstCurrencyDiscountIndex", firstCurrencyDiscountIndex);
            node.Add("firstCurrencyDiscountTime", firstCurrencyDiscountTime);
            node.Add("isFirstVisit", isFirstVisit);
            node.Add("isFirstCurrencyDiscount", isFirstCurrencyDiscount);
            node.Add("hasCheckInDay", hasCheckInDay);
            node.Add("curContinousLoginDay", curContinousLoginDay);
            node.Add("isFirstContinousLogin", isFirstContinousLogin);
            node.Add("checkInCount", checkInCount);
            node.Add("popupCheckInContinue", popupCheckInContinue);

            node.Add("friendPoint", friendPoint);
            node.Add("avatarHeart", avatarHeart);
            node.Add("reviveTicket", reviveTicket);
            node.Add("serialVectoryPici", serialVectoryPici);
            node.Add("serialVectoryCount", serialVectoryCount);

            node.Add("currencyFree", currencyFree);
            node.Add("currencyBuy", currencyBuy);
            node.Add("currencyFreeSum", currencyFreeSum);
            node.Add("currencyBuySum", currencyBuySum);
            node.Add("coinFree", coinFree);
            node.Add("coinBuy", coinBuy);
            node.Add("coinFreeSum", coinFreeSum);
            node.Add("coinBuySum", coinBuySum);

            node.Add("lives", lives);
            node.Add("nextLiveAt", nextLiveAt);
            node.Add("recieve_heart", recieve_heart);
            node.Add("energy", energy);
            node.Add("nextEnergyAt", nextEnergyAt);
            node.Add("hasReceivedInitialCurrency", hasReceivedInitialCurrency);
            node.Add("hasReceivedInitialExtraEnergy", hasReceivedInitialExtraEnergy);

            node.Add("tutorials", tutorials);
            node.Add("max_lock_level", max_lock_level);
            // Each boost goes under its BoostType name through BoostData.Export. UpdateData parses
            // these names back, so an entry saved under a name the enum no longer has is skipped
            // on reading.
            var boostsNode = JSON.Factory.CreateObjectAsNode();
            foreach (var pair in boosts)
            {
                boostsNode.Add(pair.Key.ToString(), pair.Value.Export());
            }
            node.Add("boosts", boostsNode);
            // timeLimitedBoosts is written as a plain dictionary, unlike boosts, whose values go
            // through BoostData.Export.
            node.Add("timeLimitedBoosts", timeLimitedBoosts);
            node.Add("friend_send_cd", friend_send_cd);
            node.Add("friend_request_cd", friend_request_cd);
            node.Add("event_awards", event_awards);

            // Each data file writes itself through its own Export under its own key, and
            // UpdateData hands that node back to the same object's Update.
            node.Add("myPageData", myPageData.Export());
            node.Add("gachaData", gachaData.Export());
            node.Add("avatarData", avatarData.Export());
            node.Add("missionData", missionData.Export());
            node.Add("keepOnlineData", keepOnlineData.Export());
            node.Add("payCheckMissionData", payCheckMissionData.Export());
            node.Add("totalCollectMissionData", totalCollectMissionData.Export());
            node.Add("activityRewardMissionData", activityRewardMissionData.Export());
            node.Add("inviteReward", inviteReward.Export());
            node.Add("bagpack", bagpack.Export());
            node.Add("miniLevelData", miniLevelData.Export());
            node.Add("eventShopData", eventShopData.Export());
            node.Add("localMail", localMail);
            node.Add("reviveTimes", reviveTimes);

            node.Add("treasureLevelData", treasureLevelData);
            node.Add("storyPlayedData", storyPlayedData);
            node.Add("currentMapStartLevel", currentMapStartLevel);
            node.Add("hasLoginFacebook", hasLoginFacebook);
            node.Add("add_heart_limit", add_heart_limit);
            node.Add("flags", _flags);
            node.Add("luckyBonusDay", _luckyBonusDay);
            node.Add("giftHeads", _giftHeads);
            node.Add("giftDHeads", _giftDHeads);
            node.Add("gachaTimes", gachaTimes);

            node.Add("officalAcount1", officalAcount1);
            node.Add("officalAcount2", officalAcount2);
            node.Add("officialAccouts", officialAccouts);
            node.Add("lastVedioAdDateTime", lastVedioAdDateTime);
            node.Add("sendAvatarLogin", sendAvatarLogin);
            node.Add("lastVedioAdTimes", lastVedioAdTimes);
            node.Add("lastVedioAdDateTime_2", lastVedioAdDateTime_2);
            node.Add("lastVedioAdTimes_2", lastVedioAdTimes_2);
            node.Add("lastVedioAdDateTime_4", lastVedioAdDateTime_4);
            node.Add("lastVedioAdTimesGacha", lastVedioAdTimesGacha);
            node.Add("lastVedioAdDateTimeGacha", lastVedioAdDateTimeGacha);
            node.Add("lastVedioAdTimes_4", lastVedioAdTimes_4);

            node.Add("lActivityLevelLastRefreshTime", lActivityLevelLastRefreshTime);
            node.Add("listRewardLevelPlayed", listRewardLevelPlayed);
            node.Add("mapRewardLevelLastRefreshTime", mapRewardLevelLastRefreshTime);
            node.Add("mapActivityPopupIDs", mapActivityPopupIDs);
            node.Add("mapLongChallengeLevelPopopIDs", mapLongChallengeLevelPopopIDs);
            node.Add("newUserGotLocalMails", newUserGotLocalMails);
            node.Add("luckyBagHaveGet", luckyBagHaveGet);
            node.Add("currentBanner", currentBanner);
            node.Add("totalBanners", totalBanners);
            node.Add("infiniteHeartTimeSpan", infiniteHeartTimeSpan);
            node.Add("prevDiamondPackagesShopStartTime", prevDiamondPackagesShopStartTime);
            node.Add("diamondPackagesBuyIDs", diamondPackagesBuyIDs);
            node.Add("todayFirstOpenDiamondShopTime", todayFirstOpenDiamondShopTime);
            node.Add("blessOfGodCornerProgress", blessOfGodCornerProgress);
            node.Add("currentLoginInTime", currentLoginInTime);
            node.Add("dicMainLineLevelRewarded", dicMainLineLevelRewarded);
            node.Add("dicSendAvatarMainLineLevel", dicSendAvatarMainLineLevel);
            node.Add("listSendAvatarNewLevel", listSendAvatarNewLevel);
            node.Add("callBackLastRewardedTime", callBackLastRewardedTime);
            node.Add("hasShowNewBieActivity", hasShowNewBieActivity);
            node.Add("haveOpenedEvaluateView", haveOpenedEvaluateView);
            node.Add("dicLongChallengeLevelProgress", dicLongChallengeLevelProgress);

            node.Add("officialRankReward", officialRankReward);
            node.Add("officialRankDayrecord", officialRankDayrecord);
            node.Add("officialRankRewardDates", _officialRankRewardDates);
            // Written only when an activity is set; a node without the key stands for none.
            if (currentOfficialRankActivity != null)
            {
                node.Add("currentOfficialRankActivity", currentOfficialRankActivity.Export());
            }

            // The collection and the clear rewards go into the profile node. The new markers do
            // not; they are kept in PlayerPrefs.
            node.Add("puzzlePics", _puzzlePics);
            node.Add("puzzleAwards", _puzzleAwards);
            node.Add("sharedPages", _sharedPages);

            return node;
        }

        /// <summary>
        /// The profile plus the settings that stay on this device. Every call is a new save, so
        /// saveVer goes up by one.
        /// </summary>
        public JSONNode ExportLocal()
        {
            // The increment comes before ExportToNetwork, so the node carries the new number: with
            // saveVer 41 it is written as 42. Any call raises it, even one whose node is never
            // stored.
            saveVer++;
            JSONNode node = ExportToNetwork();
            // The device settings go on top of the profile node, which is why UpdateNetwork never
            // sees them.
            node.Add("hasSound", hasSound);
            node.Add("hasMusic", hasMusic);
            node.Add("hasFullLivesNotification", hasFullLivesNotification);
            node.Add("hasReminderNotifications", hasReminderNotifications);
            node.Add("lastMatchAt", lastMatchAt);
            return node;
        }

        /// <summary>
        /// Lets the merge handler choose between this profile and the given one, takes the chosen
        /// one and returns it. The profile counts as merged from then on.
        /// </summary>
        public override JSONNode UpdateNetwork(JSONNode data)
        {
            // UserBase decides between the local and the given profile and returns the node to
            // use, and that node is read back as it is.
            data = base.UpdateNetwork(data);
            UpdateData(data);
            // Set after UpdateData, so it overrides whatever "is_merger" the chosen node held.
            isMergered = true;
            return data;
        }

        /// <summary>
        /// Reads a local save: first the profile, then the device settings, then the puzzle markers
        /// from PlayerPrefs, in that order.
        /// </summary>
        public void UpdateLocal(JSONNode data)
        {
            UpdateData(data);
            hasSound = data.GetBoolean("hasSound", hasSound);
            hasMusic = data.GetBoolean("hasMusic", hasMusic);
            hasFullLivesNotification = data.GetBoolean("hasFullLivesNotification", hasFullLivesNotification);
            hasReminderNotifications = data.GetBoolean("hasReminderNotifications", hasReminderNotifications);
            lastMatchAt = data.GetInt("lastMatchAt", lastMatchAt);
            // Taken after UpdateData, so it is the nextEnergyAt the save held, or the value
            // already in memory when the node lacks that key.
            nextEnergyAtUnchange = nextEnergyAt;
            // Runs last, so the puzzle markers always come from PlayerPrefs, whatever the node
            // holds.
            LoadPlayerPrefs();
        }

        /// <summary>
        /// Reads a profile node (ExportToNetwork's form) as it is.
        /// </summary>
        public void UpdateData(JSONNode data)
        {
            // Collections read through Read replace the current object whole: a saved levelStars
            // of [3, 2] replaces a longer list in memory. Only a missing or unreadable key keeps
            // the object that is there.
            levelScores = Read(data, "levelScores", levelScores);
            eventLevelScores = Read(data, "eventLevelScores", eventLevelScores);
            levelStars = Read(data, "levelStars", levelStars);
            eventLevelStars = Read(data, "eventLevelStars", eventLevelStars);
            serialLevelStars = Read(data, "serialLevelStars", serialLevelStars);
            serialLevelScore = Read(data, "serialLevelScore", serialLevelScore);
            treasureLevelStars = Read(data, "treasureLevelStars", treasureLevelStars);
            treasureLevelscore = Read(data, "treasureLevelscore", treasureLevelscore);
            eventSpecialLevelStars = Read(data, "eventSpecialLevelStars", eventSpecialLevelStars);
            eventSpecialLevelscore = Read(data, "eventSpecialLevelscore", eventSpecialLevelscore);
            eventLongChallengeLevelStars = Read(data, "eventLongChallengeLevelStars", eventLongChallengeLevelStars);
            eventLongChallengeLevelScore = Read(data, "eventLongChallengeLevelScore", eventLongChallengeLevelScore);
            serialLevelState = Read(data, "serialLevelState", serialLevelState);

            saveVer = data.GetLong("saveVer", saveVer);
            isMergered = data.GetBoolean("is_merger", isMergered);
            event_drop_bomb_skill_times = Read(data, "event_drop_bomb_skill_times", event_drop_bomb_skill_times);
            platform = data.GetString("platform", platform);
            userName = data.GetString("userName", userName);
            head = data.GetInt("head", head);
            firstCurrencyDiscountIndex = data.GetInt("firstCurrencyDiscountIndex", firstCurrencyDiscountIndex);
            firstCurrencyDiscountTime = data.GetString("firstCurrencyDiscountTime", firstCurrencyDiscountTime);
            isFirstVisit = data.GetBoolean("isFirstVisit", isFirstVisit);
            isFirstCurrencyDiscount = data.GetBoolean("isFirstCurrencyDiscount", isFirstCurrencyDiscount);
            hasCheckInDay = data.GetBoolean("hasCheckInDay", hasCheckInDay);
            curContinousLoginDay = data.GetInt("curContinousLoginDay", curContinousLoginDay);
            isFirstContinousLogin = data.GetBoolean("isFirstContinousLogin", isFirstContinousLogin);
            checkInCount = data.GetInt("checkInCount", checkInCount);
            popupCheckInContinue = data.GetBoolean("popupCheckInContinue", popupCheckInContinue);

            friendPoint = data.GetInt("friendPoint", friendPoint);
            avatarHeart = data.GetInt("avatarHeart", avatarHeart);
            reviveTicket = data.GetInt("reviveTicket", reviveTicket);
            serialVectoryPici = data.GetInt("serialVectoryPici", serialVectoryPici);
            serialVectoryCount = data.GetInt("serialVectoryCount", serialVectoryCount);

            currencyFree = data.GetInt("currencyFree", currencyFree);
            currencyBuy = data.GetInt("currencyBuy", currencyBuy);
            currencyFreeSum = data.GetInt("currencyFreeSum", currencyFreeSum);
            currencyBuySum = data.GetInt("currencyBuySum", currencyBuySum);
            coinFree = data.GetInt("coinFree", coinFree);
            coinBuy = data.GetInt("coinBuy", coinBuy);
            coinFreeSum = data.GetInt("coinFreeSum", coinFreeSum);
            coinBuySum = data.GetInt("coinBuySum", coinBuySum);

            lives = data.GetInt("lives", lives);
            nextLiveAt = data.GetInt("nextLiveAt", nextLiveAt);
            recieve_heart = data.GetInt("recieve_heart", recieve_heart);
            energy = data.GetInt("energy", energy);
            nextEnergyAt = data.GetInt("nextEnergyAt", nextEnergyAt);
            hasReceivedInitialCurrency = data.GetBoolean("hasReceivedInitialCurrency", hasReceivedInitialCurrency);
            hasReceivedInitialExtraEnergy = data.GetBoolean("hasReceivedInitialExtraEnergy", hasReceivedInitialExtraEnergy);

            tutorials = Read(data, "tutorials", tutorials);
            max_lock_level = data.GetInt("max_lock_level", max_lock_level);
            // Boosts are updated in place for each known type. Entries with null values or unknown
            // names are ignored, and types the node does not list keep their data.
            IDictionary<string, JSONNode> boostsNode = data.GetDictionary("boosts");
            if (boostsNode != null)
            {
                foreach (var pair in boostsNode)
                {
                    BoostType type;
                    if (pair.Value != null && Enum.TryParse(pair.Key, out type) && boosts.ContainsKey(type))
                    {
                        boosts[type].Update(pair.Value);
                    }
                }
            }
            // Replaces the whole dictionary; EnsureBoostEntries then adds lists for any types the
            // saved one lacks or holds as null.
            timeLimitedBoosts = Read(data, "timeLimitedBoosts", timeLimitedBoosts);
            EnsureBoostEntries();
            friend_send_cd = Read(data, "friend_send_cd", friend_send_cd);
            friend_request_cd = Read(data, "friend_request_cd", friend_request_cd);
            event_awards = data.GetString("event_awards", event_awards);

            // Each data file is updated only when its key is present, and always into the existing
            // object, so what Update does with fields the node lacks is up to that class.
            if (data.HasKey("myPageData")) myPageData.Update(data.GetNode("myPageData"));
            if (data.HasKey("gachaData")) gachaData.Update(data.GetNode("gachaData"));
            if (data.HasKey("avatarData")) avatarData.Update(data.GetNode("avatarData"));
            if (data.HasKey("missionData")) missionData.Update(data.GetNode("missionData"));
            if (data.HasKey("keepOnlineData")) keepOnlineData.Update(data.GetNode("keepOnlineData"));
            if (data.HasKey("payCheckMissionData")) payCheckMissionData.Update(data.GetNode("payCheckMissionData"));
            if (data.HasKey("totalCollectMissionData")) totalCollectMissionData.Update(data.GetNode("totalCollectMissionData"));
            if (data.HasKey("activityRewardMissionData")) activityRewardMissionData.Update(data.GetNode("activityRewardMissionData"));
            if (data.HasKey("inviteReward")) inviteReward.Update(data.GetNode("inviteReward"));
            if (data.HasKey("bagpack")) bagpack.Update(data.GetNode("bagpack"));
            if (data.HasKey("miniLevelData")) miniLevelData.Update(data.GetNode("miniLevelData"));
            if (data.HasKey("eventShopData")) eventShopData.Update(data.GetNode("eventShopData"));
            localMail = Read(data, "localMail", localMail);
            reviveTimes = data.GetInt("reviveTimes", reviveTimes);

            treasureLevelData = Read(data, "treasureLevelData", treasureLevelData);
            storyPlayedData = Read(data, "storyPlayedData", storyPlayedData);
            currentMapStartLevel = data.GetInt("currentMapStartLevel", currentMapStartLevel);
            hasLoginFacebook = data.GetBoolean("hasLoginFacebook", hasLoginFacebook);
            add_heart_limit = data.GetInt("add_heart_limit", add_heart_limit);
            _flags = data.GetInt("flags", _flags);
            _luckyBonusDay = data.GetInt("luckyBonusDay", _luckyBonusDay);
            _giftHeads = Read(data, "giftHeads", _giftHeads);
            _giftDHeads = Read(data, "giftDHeads", _giftDHeads);
            gachaTimes = data.GetInt("gachaTimes", gachaTimes);

            officalAcount1 = data.GetString("officalAcount1", officalAcount1);
            officalAcount2 = data.GetString("officalAcount2", officalAcount2);
            officialAccouts = Read(data, "officialAccouts", officialAccouts);
            lastVedioAdDateTime = data.GetString("lastVedioAdDateTime", lastVedioAdDateTime);
            sendAvatarLogin = data.GetString("sendAvatarLogin", sendAvatarLogin);
            lastVedioAdTimes = data.GetInt("lastVedioAdTimes", lastVedioAdTimes);
            lastVedioAdDateTime_2 = data.GetString("lastVedioAdDateTime_2", lastVedioAdDateTime_2);
            lastVedioAdTimes_2 = data.GetInt("lastVedioAdTimes_2", lastVedioAdTimes_2);
            lastVedioAdDateTime_4 = data.GetString("lastVedioAdDateTime_4", lastVedioAdDateTime_4);
            lastVedioAdTimesGacha = data.GetInt("lastVedioAdTimesGacha", lastVedioAdTimesGacha);
            lastVedioAdDateTimeGacha = data.GetString("lastVedioAdDateTimeGacha", lastVedioAdDateTimeGacha);
            lastVedioAdTimes_4 = data.GetInt("lastVedioAdTimes_4", lastVedioAdTimes_4);

            lActivityLevelLastRefreshTime = data.GetLong("lActivityLevelLastRefreshTime", lActivityLevelLastRefreshTime);
            listRewardLevelPlayed = Read(data, "listRewardLevelPlayed", listRewardLevelPlayed);
            mapRewardLevelLastRefreshTime = Read(data, "mapRewardLevelLastRefreshTime", mapRewardLevelLastRefreshTime);
            mapActivityPopupIDs = Read(data, "mapActivityPopupIDs", mapActivityPopupIDs);
            mapLongChallengeLevelPopopIDs = Read(data, "mapLongChallengeLevelPopopIDs", mapLongChallengeLevelPopopIDs);
            newUserGotLocalMails = data.GetString("newUserGotLocalMails", newUserGotLocalMails);
            luckyBagHaveGet = Read(data, "luckyBagHaveGet", luckyBagHaveGet);
            currentBanner = data.GetString("currentBanner", currentBanner);
            totalBanners = Read(data, "totalBanners", totalBanners);
            infiniteHeartTimeSpan = Read(data, "infiniteHeartTimeSpan", infiniteHeartTimeSpan);
            prevDiamondPackagesShopStartTime = data.GetLong("prevDiamondPackagesShopStartTime", prevDiamondPackagesShopStartTime);
            diamondPackagesBuyIDs = Read(data, "diamondPackagesBuyIDs", diamondPackagesBuyIDs);
            todayFirstOpenDiamondShopTime = data.GetLong("todayFirstOpenDiamondShopTime", todayFirstOpenDiamondShopTime);
            blessOfGodCornerProgress = Read(data, "blessOfGodCornerProgress", blessOfGodCornerProgress);
            currentLoginInTime = data.GetString("currentLoginInTime", currentLoginInTime);
            dicMainLineLevelRewarded = Read(data, "dicMainLineLevelRewarded", dicMainLineLevelRewarded);
            dicSendAvatarMainLineLevel = Read(data, "dicSendAvatarMainLineLevel", dicSendAvatarMainLineLevel);
            listSendAvatarNewLevel = Read(data, "listSendAvatarNewLevel", listSendAvatarNewLevel);
            callBackLastRewardedTime = data.GetInt("callBackLastRewardedTime", callBackLastRewardedTime);
            hasShowNewBieActivity = data.GetBoolean("hasShowNewBieActivity", hasShowNewBieActivity);
            haveOpenedEvaluateView = data.GetBoolean("haveOpenedEvaluateView", haveOpenedEvaluateView);
            dicLongChallengeLevelProgress = Read(data, "dicLongChallengeLevelProgress", dicLongChallengeLevelProgress);

            officialRankReward = data.GetString("officialRankReward", officialRankReward);
            officialRankDayrecord = data.GetInt("officialRankDayrecord", officialRankDayrecord);
            _officialRankRewardDates = Read(data, "officialRankRewardDates", _officialRankRewardDates);
            // A new Activity is made and filled from the node each time the key is present,
            // replacing any activity held before.
            JSONNode activityNode = data.GetNode("currentOfficialRankActivity");
            if (activityNode != null)
            {
                var activity = new Activity();
                activity.Update(activityNode);
                currentOfficialRankActivity = activity;
            }

            // The puzzle collection is read from the node, but the new markers are not;
            // UpdateLocal takes those from PlayerPrefs afterwards.
            _puzzlePics = Read(data, "puzzlePics", _puzzlePics);
            _puzzleAwards = Read(data, "puzzleAwards", _puzzleAwards);
            _sharedPages = Read(data, "sharedPages", _sharedPages);

            // What was read is what a later save must not fall below (see SaveUser).
            lastScoreCount = levelScores.Count;
            lastStarCount = levelStars.Count;
            lastEventScoreCount = eventLevelScores.Count;
            lastEventStarCount = eventLevelStars.Count;
        }

        /// <summary>
        /// Converts one key's node to the field's declared type, for example List&lt;int&gt; for
        /// tutorials' neighbours or Dictionary&lt;int, int&gt; for listRewardLevelPlayed.
        /// </summary>
        private static T Read<T>(JSONNode data, string key, T current) where T : class
        {
            // A missing key returns the current object unchanged, which is what lets an older save
            // without the key load.
            JSONNode node = data.GetNode(key);
            if (node == null)
            {
                return current;
            }
            // A conversion that yields null or an object of another type also keeps the current
            // value.
            return ObjectEncoder.FromNode(node, typeof(T)) as T ?? current;
        }
        #endregion

        #region treasure
        /// <summary>
        /// The rewards the box has given so far (reward id to times), kept in the profile, so
        /// callers may add to it.
        /// </summary>
        public Dictionary<int, int> GetTreasureBoxRewards(int treasureBoxID)
        {
            // Creates and stores an empty entry when the box has none, so even a plain lookup adds
            // the box to treasureLevelData and to the next save.
            Dictionary<int, int> rewards;
            if (!treasureLevelData.TryGetValue(treasureBoxID, out rewards))
            {
                rewards = new Dictionary<int, int>();
                treasureLevelData[treasureBoxID] = rewards;
            }
            return rewards;
        }

        /// <summary>
        /// Counts num more of the reward for the box.
        /// </summary>
        public void SetTreasureBoxReward(int treasureBoxID, int rewardID, int num)
        {
            Dictionary<int, int> rewards = GetTreasureBoxRewards(treasureBoxID);
            int count;
            // A reward not counted yet reads as 0: counting 3 on top of 2 stored gives 5, and 3
            // for a new reward gives 3.
            rewards.TryGetValue(rewardID, out count);
            rewards[rewardID] = count + num;
        }
        #endregion

        #region currency and coins
        /// <summary>
        /// Spends price currency first, then adds coin (counted as bought when price &gt; 0) and
        /// subCoin (free); a negative coin or subCoin spends that many coins instead. With price
        /// 10, coin 100 and subCoin 5, currency drops by 10, coinBuy and coinBuySum grow by 100,
        /// and coinFree and coinFreeSum grow by 5.
        /// </summary>
        public EcnomicLawData HandleCoin(int price, int coin, int subCoin = 0, string itemName = "", long itemAmount = 0)
        {
            // The balances before the change, kept only so MakeLawData can work out the deltas.
            var before = new EcnomicLawData { ruby = currency, free_ruby = currencyFree, gold = this.coin, free_gold = coinFree };
            if (price > 0)
            {
                SpendCurrency(price);
            }
            // Coins paid for with currency are bought; coins from anything else are free.
            AddCoin(coin, price > 0);
            AddCoin(subCoin, false);
            return MakeLawData(before, itemName);
        }

        /// <summary>
        /// A positive amount is added to the bought part when recharge is set and to the free part
        /// otherwise, together with the matching Sum. A negative amount is spent, free part first.
        /// 0 changes nothing and returns zero deltas.
        /// </summary>
        public EcnomicLawData HandleCurrency(int deltaCurrency, bool recharge = false, string itemName = "", long itemAmount = 0)
        {
            var before = new EcnomicLawData { ruby = currency, free_ruby = currencyFree, gold = coin, free_gold = coinFree };
            if (deltaCurrency > 0)
            {
                if (recharge)
                {
                    currencyBuy += deltaCurrency;
                    currencyBuySum += deltaCurrency;
                }
                else
                {
                    currencyFree += deltaCurrency;
                    currencyFreeSum += deltaCurrency;
                }
            }
            else if (deltaCurrency < 0)
            {
                // Spending goes through SpendCurrency, so the amount is taken from the free part
                // first and the Sum values stay as they are.
                SpendCurrency(-deltaCurrency);
            }
            return MakeLawData(before, itemName);
        }

        /// <summary>
        /// Spends both amounts whatever their sign (the pre-start screens pass their totals as
        /// negative numbers).
        /// </summary>
        public EcnomicLawData ConsumeCoinAndCurrency(int consumeCoin, int consumeCurrency)
        {
            // -30 and 30 both spend 30. Coins are spent before currency, and Math.Abs throws
            // OverflowException for int.MinValue.
            var before = new EcnomicLawData { ruby = currency, free_ruby = currencyFree, gold = coin, free_gold = coinFree };
            SpendCoin(Math.Abs(consumeCoin));
            SpendCurrency(Math.Abs(consumeCurrency));
            return MakeLawData(before, "");
        }

        /// <summary>
        /// A negative amount turns into a spend, free coins first, whatever bought says. An amount
        /// of 0 adds nothing to either part.
        /// </summary>
        private void AddCoin(int amount, bool bought)
        {
            if (amount < 0)
            {
                SpendCoin(-amount);
            }
            else if (bought)
            {
                coinBuy += amount;
                coinBuySum += amount;
            }
            else
            {
                coinFree += amount;
                coinFreeSum += amount;
            }
        }

        private void SpendCurrency(int amount)
        {
            // Free currency goes first: with 5 free and 10 bought, spending 8 leaves 0 free and 7
            // bought. Spending 20 leaves both at 0, and the part beyond the balance is dropped.
            // The Sum values are not touched.
            int fromFree = Math.Min(currencyFree, amount);
            currencyFree -= fromFree;
            currencyBuy = Math.Max(0, currencyBuy - (amount - fromFree));
        }

        /// <summary>
        /// The same rule for coins: free first, then bought, never below 0, and the Sum values
        /// unchanged.
        /// </summary>
        private void SpendCoin(int amount)
        {
            int fromFree = Math.Min(coinFree, amount);
            coinFree -= fromFree;
            coinBuy = Math.Max(0, coinBuy - (amount - fromFree));
        }

        // The balances after a change, with the change measured from before.
        private EcnomicLawData MakeLawData(EcnomicLawData before, string itemName)
        {
            // total_* are the lifetime sums, gold and ruby the current balances, and delta_* the
            // balance now minus before: 50 currency before and 40 after give delta_ruby -10. There
            // are no deltas for the bought parts alone. A null itemName becomes an empty string.
            return new EcnomicLawData
            {
                total_gold = coinFreeSum + coinBuySum,
                total_free_gold = coinFreeSum,
                total_pay_gold = coinBuySum,
                total_ruby = currencyFreeSum + currencyBuySum,
                total_free_ruby = currencyFreeSum,
                total_pay_ruby = currencyBuySum,
                gold = coin,
                free_gold = coinFree,
                pay_gold = coinBuy,
                ruby = currency,
                free_ruby = currencyFree,
                pay_ruby = currencyBuy,
                delta_ruby = currency - before.ruby,
                delta_free_ruby = currencyFree - before.free_ruby,
                delta_coin = coin - before.gold,
                delta_free_coin = coinFree - before.free_gold,
                handlerNam = itemName ?? ""
            };
        }
        #endregion

        #region local mail
        /// <summary>
        /// Adds a local mail for the local_mail entry key_word, stamped with the time now (Unix
        /// seconds); an arg of 0 or more is the reward count the mail gives instead of the
        /// reward's own.
        /// </summary>
        public void AddLocalMail(string key_word, int arg = -1)
        {
            // The key word, '&' and the time in Unix seconds, plus '&' and the count when arg is 0
            // or more: key "k" at time T with arg 3 gives "k&T&3", and with the default -1 gives
            // "k&T". Two adds with the same key and arg in one second make equal ids.
            string mid = key_word + "&" + Alsanor.ThreadSafe.Time.EpochTime();
            if (arg >= 0)
            {
                mid += "&" + arg;
            }
            localMail.Add(mid);
        }

        public void RemoveLocalMail(string mid)
        {
            // Removes only the first equal entry; an id that is not in the list changes nothing.
            localMail.Remove(mid);
        }
        #endregion

        #region GM
        /// <summary>
        /// Gives every cleared main level the given star count (0 to 3).
        /// </summary>
        public void GMSetLevelStars(string stars)
        {
            // int.Parse throws FormatException for text that is not a number. "5" becomes 3 and
            // "-2" becomes 0. Only entries already in levelStars change, so levels without a stars
            // entry stay as they are.
            int value = Math.Max(0, Math.Min(3, int.Parse(stars)));
            for (int i = 0; i < levelStars.Count; i++)
            {
                levelStars[i] = value;
            }
        }

        /// <summary>
        /// Makes the given number of main levels cleared: levels past it are forgotten, missing
        /// ones are cleared with score 1 and one star.
        /// </summary>
        public void GMSetMaxLevel(string para)
        {
            // A negative count becomes 0, which clears both lists. With count 3 and five stored
            // levels, the last two of each list are removed; with one stored, two entries of 1 are
            // added to each. Existing entries keep their values.
            int count = Math.Max(0, int.Parse(para));
            if (levelScores.Count > count)
            {
                levelScores.RemoveRange(count, levelScores.Count - count);
            }
            if (levelStars.Count > count)
            {
                levelStars.RemoveRange(count, levelStars.Count - count);
            }
            while (levelScores.Count < count)
            {
                levelScores.Add(1);
            }
            while (levelStars.Count < count)
            {
                levelStars.Add(1);
            }
        }

        /// <summary>
        /// An id already held is not added again.
        /// </summary>
        public void AddGiftHead(int head_id)
        {
            if (!_giftHeads.Contains(head_id))
            {
                _giftHeads.Add(head_id);
            }
        }

        /// <summary>
        /// An id already held is not added again, as with AddGiftHead.
        /// </summary>
        public void AddGiftDHead(int head_id)
        {
            if (!_giftDHeads.Contains(head_id))
            {
                _giftDHeads.Add(head_id);
            }
        }

        /// <summary>
        /// Returns the stored list itself, so changes a caller makes go into the profile and the
        /// next save.
        /// </summary>
        public List<int> GetGiftHeadList()
        {
            return _giftHeads;
        }

        /// <summary>
        /// Also the stored list itself, not a copy.
        /// </summary>
        public List<int> GetGiftDHeadList()
        {
            return _giftDHeads;
        }
        #endregion

        public bool IsSetFlag(UserFlag flag)
        {
            // True when any bit of the flag is set; a flag whose value is 0 never reads as set.
            return (_flags & (int)flag) != 0;
        }

        public void SetFlag(UserFlag flag)
        {
            // ORs the bits in; no method here removes a single flag.
            _flags |= (int)flag;
        }

        /// <summary>
        /// True when the free lucky bonus has not been used on that day (day of the year).
        /// </summary>
        public bool IsFirstLuckyBonus(int day)
        {
            // Compares with the stored day only: after Init, with -1 stored, every day gives true
            // until SetFirstLuckyBonus stores one.
            return _luckyBonusDay != day;
        }

        /// <summary>
        /// Overwrites the stored day, so only the most recent day used is remembered.
        /// </summary>
        public void SetFirstLuckyBonus(int day)
        {
            _luckyBonusDay = day;
        }

        #region infinite heart
        /// <summary>
        /// Needs both entries and the local time still before the end; the start is not checked.
        /// </summary>
        public bool HasInfiniteHeart()
        {
            return infiniteHeartTimeSpan.Count == 2 && DateTime.Now < infiniteHeartTimeSpan[1];
        }

        /// <summary>
        /// Adds the minutes to running unlimited lives, or starts them now.
        /// </summary>
        public void AddInfiniteHeartEndDateTime(int addMinutes)
        {
            // Running unlimited lives are extended: an end of 12:00 plus 30 minutes becomes 12:30.
            if (HasInfiniteHeart())
            {
                infiniteHeartTimeSpan[1] = infiniteHeartTimeSpan[1].AddMinutes(addMinutes);
                return;
            }
            // Otherwise the list is cleared and starts anew from now to now plus the minutes,
            // replacing an expired span or a list of any other length.
            DateTime now = DateTime.Now;
            infiniteHeartTimeSpan.Clear();
            infiniteHeartTimeSpan.Add(now);
            infiniteHeartTimeSpan.Add(now.AddMinutes(addMinutes));
        }

        /// <summary>
        /// The end of the unlimited lives; DateTime.MinValue without them.
        /// </summary>
        public DateTime GetInfiniteHeartEndDateTime()
        {
            return infiniteHeartTimeSpan.Count == 2 ? infiniteHeartTimeSpan[1] : DateTime.MinValue;
        }

        /// <summary>
        /// Like the end getter, gives DateTime.MinValue unless both entries are present.
        /// </summary>
        public DateTime GetInfiniteHeartStartDateTime()
        {
            return infiniteHeartTimeSpan.Count == 2 ? infiniteHeartTimeSpan[0] : DateTime.MinValue;
        }

        /// <summary>
        /// Moves the start on by the minutes that have passed (the tick service passes 1 a minute,
        /// 0 when it only checks), and clears unlimited lives that have run out.
        /// </summary>
        public void SetInfiniteHeartStartDateTimeOrClear(int addMinutes)
        {
            // A list with any count other than two is emptied, so it ends in a clean
            // no-unlimited-lives state.
            if (infiniteHeartTimeSpan.Count != 2)
            {
                infiniteHeartTimeSpan.Clear();
                return;
            }
            // Moves the start on: 10:00 plus 1 gives 10:01, and 0 leaves it as it is but still
            // runs the expiry check.
            DateTime start = infiniteHeartTimeSpan[0].AddMinutes(addMinutes);
            // Clears once the moved start reaches the end or the local time has passed the end;
            // the start is stored only when neither holds.
            if (start >= infiniteHeartTimeSpan[1] || DateTime.Now >= infiniteHeartTimeSpan[1])
            {
                infiniteHeartTimeSpan.Clear();
                return;
            }
            infiniteHeartTimeSpan[0] = start;
        }
        #endregion

        #region serial levels
        // Serial level results are kept per day ("yyyy-MM-dd"), as UIState.SerialLevel keeps them.

        /// <summary>
        /// The first of the levels still to play today, 0 when all are cleared. A failed level
        /// starts today's run again from the first.
        /// </summary>
        public int GetSerialLevelState(List<int> levels)
        {
            // Reads levels[0] whenever today has no entry, so an empty list throws
            // ArgumentOutOfRangeException.
            Dictionary<int, bool> state;
            if (!serialLevelState.TryGetValue(Today(), out state))
            {
                return levels[0];
            }
            for (int i = 0; i < levels.Count; i++)
            {
                // The first level with no result today is next: with levels [5, 6, 7] and today
                // {5: true}, it returns 6.
                if (!state.ContainsKey(levels[i]))
                {
                    return levels[i];
                }
                // A failure wipes today's results for all the given levels and returns the first:
                // {5: true, 6: false} becomes empty for these levels and 5 is returned. This
                // lookup therefore changes the saved state.
                if (!state[levels[i]])
                {
                    for (int j = 0; j < levels.Count; j++)
                    {
                        state.Remove(levels[j]);
                    }
                    return levels[0];
                }
            }
            // Every level cleared today returns 0.
            return 0;
        }

        /// <summary>
        /// Returns the stored dictionary itself, not a copy.
        /// </summary>
        public Dictionary<string, Dictionary<int, bool>> GetSerialLevelDic()
        {
            return serialLevelState;
        }

        /// <summary>
        /// Replaces the stored dictionary with the one passed; the next save writes that object.
        /// </summary>
        public void SetSerialLevelDic(Dictionary<string, Dictionary<int, bool>> dic)
        {
            serialLevelState = dic;
        }

        /// <summary>
        /// Creates today's entry when it is missing and overwrites the level's result, so a later
        /// failure replaces an earlier clear on the same day.
        /// </summary>
        public void SetSerialLevelData(int levelId, bool isClear)
        {
            string today = Today();
            if (!serialLevelState.ContainsKey(today))
            {
                serialLevelState[today] = new Dictionary<int, bool>();
            }
            serialLevelState[today][levelId] = isClear;
        }

        /// <summary>
        /// False when today has no entry, when the level has none today, or when its result is a
        /// failure.
        /// </summary>
        public bool IsSerialLevelClear(int levelID)
        {
            Dictionary<int, bool> state;
            bool clear;
            return serialLevelState.TryGetValue(Today(), out state) && state.TryGetValue(levelID, out clear) && clear;
        }

        /// <summary>
        /// True unless the level was cleared on another day.
        /// </summary>
        public bool IsFirstSerialLevelClear(int levelID)
        {
            // Scans every stored day except today. Old days are never removed here, so a clear on
            // any earlier day makes this false for good.
            string today = Today();
            foreach (var item in serialLevelState)
            {
                bool clear;
                if (item.Key != today && item.Value.TryGetValue(levelID, out clear) && clear)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The local calendar day, which is the key for all of today's serial results.
        /// </summary>
        private static string Today()
        {
            return DateTime.Now.ToString("yyyy-MM-dd");
        }
        #endregion

        /// <summary>
        /// 0 for a level that has never been recorded.
        /// </summary>
        public int GetRewardLevelPlayedTimes(int levelID)
        {
            int times;
            listRewardLevelPlayed.TryGetValue(levelID, out times);
            return times;
        }

        #region official rank
        /// <summary>
        /// Keeps the rank reward mails (mid, comma separated) to be sent on the given day
        /// (yyyyMMdd).
        /// </summary>
        public void AddOfficialRewardReady(string mid, string date)
        {
            // Overwrites any pending reward, so only one is kept: "a,b" for day D is stored as
            // "a,b&D".
            officialRankReward = mid + "&" + date;
        }

        /// <summary>
        /// The empty string is the no-pending-reward state that Init also sets.
        /// </summary>
        public void RemoveOfficialRewardReady()
        {
            officialRankReward = "";
        }

        /// <summary>
        /// Returns the same object that SetCurrentOfficialRankActivity stored and that
        /// ExportToNetwork writes when it is not null.
        /// </summary>
        public IActivity GetCurrentOfficialRankActivity()
        {
            return currentOfficialRankActivity;
        }

        public void SetCurrentOfficialRankActivity(IActivity activity)
        {
            currentOfficialRankActivity = activity;
        }

        /// <summary>
        /// Marks the rank reward of the day as received.
        /// </summary>
        public void GetOfficialRankReward(string date)
        {
            // Each day is recorded once, however often it is called.
            if (!_officialRankRewardDates.Contains(date))
            {
                _officialRankRewardDates.Add(date);
            }
        }

        /// <summary>
        /// True only for a day passed to GetOfficialRankReward, compared as the exact string.
        /// </summary>
        public bool HaveGetOfficialRankReward(string date)
        {
            return _officialRankRewardDates.Contains(date);
        }
        #endregion

        #region event counters
        /// <summary>
        /// Each of the three wrappers adds to one slot of the activity's counter list through
        /// AddEventTimes.
        /// </summary>
        public void AddEventSkillTimes(int activityid, int count)
        {
            AddEventTimes(activityid, EVENT_SKILL_TIMES, count);
        }

        public void AddEventBombTimes(int activityid, int count)
        {
            AddEventTimes(activityid, EVENT_BOMB_TIMES, count);
        }

        public void AddEventDropTimes(int activityid, int count)
        {
            AddEventTimes(activityid, EVENT_DROP_TIMES, count);
        }

        /// <summary>
        /// Creates an empty list for an activity seen for the first time; the padding below fills
        /// it.
        /// </summary>
        private void AddEventTimes(int activityid, int index, int count)
        {
            List<int> times;
            if (!event_drop_bomb_skill_times.TryGetValue(activityid, out times))
            {
                times = new List<int>();
                event_drop_bomb_skill_times[activityid] = times;
            }
            // Pads to three entries, which also covers shorter lists read from a save:
            // AddEventBombTimes(7, 2) on a new activity gives [0, 2, 0]. A negative count
            // subtracts and nothing stops it going below 0.
            while (times.Count <= EVENT_SKILL_TIMES)
            {
                times.Add(0);
            }
            times[index] += count;
        }
        #endregion

        #region puzzle
        // A picture id is book * 100 + page * 10 + index: four pictures a page (index 1 to 4),
        // five pages a book (page 1 to 5), a page id being book * 10 + page.

        public int TotalPuzzlePicOfBook(int book, int pages = 5)
        {
            // Sums pages 1 to pages of the book: book 3 counts page ids 31 to 35.
            int total = 0;
            for (int page = 1; page <= pages; page++)
            {
                total += TotalPuzzlePicOfPage(book * 10 + page);
            }
            return total;
        }

        /// <summary>
        /// Counts the collected pictures of the page, so an empty page gives 0.
        /// </summary>
        public int TotalPuzzlePicOfPage(int pageId)
        {
            return GetPicListOfPage(pageId).Count;
        }

        /// <summary>
        /// Integer division by 10 gives a picture's page id: picture 1234 is on page 123.
        /// </summary>
        public List<int> GetPicListOfPage(int pageId)
        {
            return _puzzlePics.FindAll(picId => picId / 10 == pageId);
        }

        /// <summary>
        /// Adds the picture to the collection and marks it new.
        /// </summary>
        public void AddPuzzlePic(int picId)
        {
            // A picture already held is not added twice, but every call marks it new again.
            if (!_puzzlePics.Contains(picId))
            {
                _puzzlePics.Add(picId);
            }
            AddPuzzleNew(picId);
        }

        /// <summary>
        /// Marks the picture of a main line mission new for the main puzzle book.
        /// </summary>
        public void AddPuzzlePicMain(int id)
        {
            // Main line pictures only get a marker; they do not go into the collection, so the
            // page and book counts never see them.
            if (!puzzleNewMain.Contains(id))
            {
                puzzleNewMain.Add(id);
            }
            hasMainPuzzleNew = true;
        }

        /// <summary>
        /// Looks in the collection only; the new markers play no part.
        /// </summary>
        public bool IsGetPuzzlePic(int picId)
        {
            return _puzzlePics.Contains(picId);
        }

        /// <summary>
        /// Builds the picture id from its parts: book 12, page 3, index 4 gives 1234.
        /// </summary>
        public bool IsGetPuzzlePic(int book, int page, int index)
        {
            return IsGetPuzzlePic(book * 100 + page * 10 + index);
        }

        /// <summary>
        /// Counts only markers that are also collected pictures, so the clear markers (1000 + book,
        /// 2000 + page) never make a book show as new. Picture 1234 counts for book 12.
        /// </summary>
        public bool HasNewOfBook(int bookId)
        {
            return puzzleNew.Exists(id => _puzzlePics.Contains(id) && id / 100 == bookId);
        }

        /// <summary>
        /// The same for a page: picture 1234 counts for page 123.
        /// </summary>
        public bool HasNewOfPage(int pageId)
        {
            return puzzleNew.Exists(id => _puzzlePics.Contains(id) && id / 10 == pageId);
        }

        /// <summary>
        /// Checks every kind of marker, pictures and clears alike.
        /// </summary>
        public bool HasPuzzleNew(int id)
        {
            return puzzleNew.Contains(id);
        }

        /// <summary>
        /// Removing an id that is not there still recomputes the flag from the list.
        /// </summary>
        public void RemovePuzzleNew(int picId)
        {
            puzzleNew.Remove(picId);
            hasPuzzleNew = puzzleNew.Count > 0;
        }

        /// <summary>
        /// The same for the main line markers and hasMainPuzzleNew.
        /// </summary>
        public void RemoveMainPuzzleNew(int id)
        {
            puzzleNewMain.Remove(id);
            hasMainPuzzleNew = puzzleNewMain.Count > 0;
        }

        /// <summary>
        /// Each id is marked once, and the flag turns on even when the id was already there.
        /// </summary>
        public void AddPuzzleNew(int id)
        {
            if (!puzzleNew.Contains(id))
            {
                puzzleNew.Add(id);
            }
            hasPuzzleNew = true;
        }

        /// <summary>
        /// Keeps a page (2000 + page) or book (1000 + book) clear reward to be collected, and
        /// marks the clear new.
        /// </summary>
        public void AddPuzzleAward(int id)
        {
            // The reward is kept once, and its clear is marked new through AddPuzzleNew.
            if (!_puzzleAwards.Contains(id))
            {
                _puzzleAwards.Add(id);
            }
            AddPuzzleNew(id);
        }

        /// <summary>
        /// True while the reward is waiting; RemovePuzzleAward ends that.
        /// </summary>
        public bool HasPuzzleAward(int id)
        {
            return _puzzleAwards.Contains(id);
        }

        /// <summary>
        /// Removes only the first match; an id not held changes nothing.
        /// </summary>
        public void RemovePuzzleAward(int id)
        {
            _puzzleAwards.Remove(id);
        }

        /// <summary>
        /// True once SetPageShare has recorded the page.
        /// </summary>
        public bool IsPageShare(int pageId)
        {
            return _sharedPages.Contains(pageId);
        }

        /// <summary>
        /// Records the page once, which closes its share gift in CanSharePage.
        /// </summary>
        public void SetPageShare(int pageId)
        {
            if (!_sharedPages.Contains(pageId))
            {
                _sharedPages.Add(pageId);
            }
        }

        /// <summary>
        /// True when some completed page has not been shared yet (sharing a page gives a gift).
        /// </summary>
        public bool HasSharePuzzleAward()
        {
            // Checks the page of each collected picture, so a page is looked at once per picture
            // on it; the first page still open returns true.
            foreach (int picId in _puzzlePics)
            {
                if (CanSharePage(picId / 10))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks at pages 1 to 5 of the book, whatever the collection holds.
        /// </summary>
        public bool HasBookSharePuzzleAward(int bookID)
        {
            for (int page = 1; page <= 5; page++)
            {
                if (CanSharePage(bookID * 10 + page))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// pageID here is the page number within the book: book 12, page 3 checks page id 123.
        /// </summary>
        public bool HasPageSharePuzzleAward(int bookID, int pageID)
        {
            return CanSharePage(bookID * 10 + pageID);
        }

        /// <summary>
        /// Page 123 with four pictures and not yet shared gives true; after SetPageShare(123) it
        /// gives false, and with three pictures it is false in any case.
        /// </summary>
        private bool CanSharePage(int pageId)
        {
            return !IsPageShare(pageId) && TotalPuzzlePicOfPage(pageId) >= PICS_PER_PAGE;
        }

        /// <summary>
        /// Keeps the "new" markers and the newest picture on this device.
        /// </summary>
        public void SavePlayerPrefs()
        {
            // Both lists are stored as JSON text and newPicId as an int. PlayerPrefs.Save writes
            // them to disk at once, apart from any profile save.
            PlayerPrefs.SetString(PREFS_PUZZLE_NEW, JSON.Serialize(puzzleNew));
            PlayerPrefs.SetString(PREFS_PUZZLE_NEW_MAIN, JSON.Serialize(puzzleNewMain));
            PlayerPrefs.SetInt(PREFS_NEW_PIC_ID, newPicId);
            PlayerPrefs.Save();
        }

        private void LoadPlayerPrefs()
        {
            // A null result from reading the stored text leaves an empty list. newPicId falls back
            // to 0 without its key, and both flags are recomputed from the lists read.
            List<int> list = JSON.Deserialize<List<int>>(PlayerPrefs.GetString(PREFS_PUZZLE_NEW, ""));
            puzzleNew = list ?? new List<int>();
            list = JSON.Deserialize<List<int>>(PlayerPrefs.GetString(PREFS_PUZZLE_NEW_MAIN, ""));
            puzzleNewMain = list ?? new List<int>();
            newPicId = PlayerPrefs.GetInt(PREFS_NEW_PIC_ID, 0);
            hasPuzzleNew = puzzleNew.Count > 0;
            hasMainPuzzleNew = puzzleNewMain.Count > 0;
        }
        #endregion
    }
}
