/*
 * Holds the game's tunable values: animation timings, combo lengths, score values, lives and
 * energy limits, store and help links, gift lists and official-account data. The constructor gives
 * members built-in defaults, and Update then overwrites them from a JSON node, reading each value
 * by key with a fallback. The fallbacks differ by group. Many are zero, false or empty, so an
 * absent key replaces the built-in default, while others pass the member's current value and so
 * keep it. Comma-separated strings become lists through inline loops, ReadIntList and
 * ParseOfficialAccounts, and IsNewUserLocalMail searches one of those lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Foundation.Json;
using Alsanor.Utils;

namespace TorreDor
{
    /// <summary>
    /// Properties with a private setter are written only by the constructor and by Update (with its
    /// helpers) inside this class. Properties with a public setter can also be changed by other
    /// code at any time.
    /// </summary>
    public class Settings : ISettings, IUpdateable
    {
        /// <summary>
        /// Each timing property is read in Update from the JSON key that matches its own name.
        /// Their defaults are small fractions such as 0.2 for snapInDuration.
        /// </summary>
        public float snapInDuration { get; private set; }
        public float snapBackDuration { get; private set; }
        public float dissolveDuration { get; private set; }
        public float loadingDuration { get; private set; }
        public float moveDuration { get; private set; }
        /// <summary>
        /// moveSpeedFlag is false after construction, and Update also falls back to false when the
        /// key is missing.
        /// </summary>
        public bool  moveSpeedFlag { get; private set; }
        public float scrollDuration { get; private set; }
        public float bulletAnimationDelay { get; private set; }
        public float bombAnimationDelay { get; private set; }
        public float rainbowAnimationDelay { get; private set; }
        public float rainbulletAnimationDelay { get; private set; }
        public float rainbombAnimationDelay { get; private set; }
        public float rainItemSpawnDuration { get; private set; }
        public float magnetoCompanionAnimationDuration { get; private set; }
        public float lastHurrahSpawnAnimationDuration { get; private set; }
        public float lastHurrahFireworksAnimationDuration { get; private set; }
        public float climberMoveAnimationDuration { get; private set; }
        public float objectivesBannerVisibleDuration { get; private set; }
        public float wonBannerVisibleDuration { get; private set; }
        public float swapItemBoostMoveDuration { get; private set; }
        public float droppableRemoveDuration { get; private set; }
        public float colorSorterBoostMoveDuration { get; private set; }
        public float phaseCrossDuration { get; private set; }
        public float bossItemSpawnDelay { get; private set; }

        /// <summary>
        /// The combo lengths default to 4, 5, 6 and 7. Update reads them with a fallback of 0, so
        /// JSON without these keys sets all four to 0 instead of keeping those defaults.
        /// </summary>
        public int comboMinLength { get; set; }
        public int comboBulletLength { get; set; }
        public int comboBombLength { get; set; }
        public int comboRainbowLength { get; set; }

        /// <summary>
        /// The score values are ints except scoreUltraModifier and lastHurrahScoreMultiplier, which
        /// are floats with defaults 1.5 and 1.0. Like the combo lengths, each becomes 0 when Update
        /// finds no key.
        /// </summary>
        public int scoreComboItem { get; set; }
        public int scoreItem { get; set; }
        public int scoreBullet { get; set; }
        public int scoreBomb { get; set; }
        public int scoreRainbow { get; set; }
        public int scoreObstacleLayer { get; set; }
        public int scoreObjectiveLayer { get; set; }
        public int scoreBossHit { get; set; }
        public float scoreUltraModifier { get; set; }
        public float lastHurrahScoreMultiplier { get; private set; }

        public int scrollThreshold { get; set; }

        /// <summary>
        /// lifeUpdateInterval defaults to 900 and maxLives to 5. Both fall back to 0 in Update.
        /// </summary>
        public int lifeUpdateInterval { get; set; }
        public int maxLives { get; set; }

        public float completionPercentageAlmost { get; set; }

        public int companionNotCancelableUntil { get; set; }
        public int colorLimiterCompanionMovesActive { get; set; }
        public int matchoCompanionMovesActive { get; set; }
        public int companionReminderArrowMovesAmount { get; set; }

        /// <summary>
        /// These URLs start as empty strings. Update replaces them through GetString with no
        /// fallback argument, so the value they hold for an absent key is whatever GetString
        /// returns then.
        /// </summary>
        public string urlAppStore { get; set; }
        public string urlPlayStore { get; set; }
        public string urlHockeyIOS { get; set; }
        public string urlHockeyAndroid { get; set; }

        public int movesLeftWarning { get; set; }
        public int showRateUsAfterLevel { get; set; }
        public string rateUsURL { get; set; }

        public int illegalMovesBeforeShowingHint { get; set; }

        public int bombExplosions { get; set; }
        public bool bombDestroysAllLayers { get; set; }

        public int requestBlockDurationLives { get; set; }
        public int requestBlockDurationInvite { get; set; }
        public int requestBlockDurationSocial { get; set; }

        public int boostSpeedupTime { get; set; }

        public float levelPrecharge { get; set; }

        /// <summary>
        /// prechargeFeature starts as Disabled. prechargeFeatureIntroductionLevel starts at 7 but
        /// falls back to 0 in Update.
        /// </summary>
        public PrechargeFeatureStatusId prechargeFeature { get; set; }
        public int prechargeFeatureIntroductionLevel { get; set; }

        public int energyRechargeTimeSeconds { get; set; }
        public int energyRechargeTimeSecondsAct { get; set; }
        public int maxEnergy { get; set; }
        public int maxCoin { get; set; }

        public int maxEnergyFacebook { get; set; }

        public int replayRequiredEnergy { get; set; }
        public bool useEnergySystem { get; set; }
        public int initialExtraEnergy { get; set; }

        public float acsWeightMatchable { get; set; }
        public float acsWeightSwappable { get; set; }

        public bool emphasizeFacebookOnIntroScreen { get; set; }
        public bool showLoginPopupAtWorldmap { get; set; }
        public int facebookRequestEnergyAmout { get; set; }
        public int energyAutoRefillAmount { get; set; }

        public int snakeMaxSteps { get; set; }
        public float snakeStepDelay { get; set; }

        public int rowBursterNum { get; set; }
        public bool rotateCannonRandomly { get; set; }

        /// <summary>
        /// avatar_skill_open_level is read from the key "SkillunlockLevel", not from a key matching
        /// its name.
        /// </summary>
        public int avatar_skill_open_level { get; set; }

        //60% points skilled avatar pool index
        public int gacha_pool_index_60 { get; set; }
        //which level open 60% skilled avatar pool
        public int gacha_pool_open_60 { get; set; }
        /// <summary>
        /// The gacha members are read from "gacha_normal", "gacha_60", "gacha_open_60" and
        /// "gacha_pool_ticket". Each falls back to its current value, so gacha_pool_open_60 stays
        /// 60 when its key is absent.
        /// </summary>
        public int gacha_pool_index_1 { get; set; }
        public int gacha_pool_ticket { get; set; }
        /// <summary>
        /// companionSkillFlyHeadFlag is read from the key "companion_skill_head", with its current
        /// value as fallback.
        /// </summary>
        public int companionSkillFlyHeadFlag{ get; set; }
        public int friend_send_heart_interval { get; set; }
        public int friend_request_heart_interval { get; set; }
        /// <summary>
        /// The constructor sets minVersion to null and never assigns maxVersion, so maxVersion
        /// holds the string default null until Update. Update reads both with an empty-string
        /// fallback.
        /// </summary>
        public string minVersion { get; set; }
        public string maxVersion { get; set; }
        public string updateURL { get; set; }
        public bool skipAnim { get; set; }
        public bool skipFlyBanner { get; set; }
        public int sendHeartFriendPoint { get; set; }
        /// <summary>
        /// The List&lt;int&gt; members are created empty in the constructor and filled by Update
        /// from comma-separated strings. Update adds to these existing list objects rather than
        /// assigning new ones.
        /// </summary>
        public List<int> forceToNextLevel { get; set; }
        public List<int> inviteGift { get; set; }
        public List<int> inviteGiftReward { get; set; }
        public List<int> inviteLevelGift { get; set; }
        public List<int> inviteLevelGiftReward { get; set; }
        public List<int> excludePreBuffID { get; set; }
        public List<int> preItemUnlock { get; set; }
        public List<int> evaluateLevel { get; set; }
        /// <summary>
        /// Both URLs are read from capitalised keys, "EvaluateUrlAndroid" and "EvaluateUrliOS",
        /// matching the "EvaluateLevel" key used for evaluateLevel.
        /// </summary>
        public string evaluateUrlAndroid { get; private set; }
        public string evaluateUrliOS { get; private set; }

        public int maxLevel { get; set; }
        public string whiteList { get; set; }
        public string inviteUrlJP { get; set; }
        public string inviteUrlEN { get; set; }
        public string twitterURL { get; set; }
        public string facebookURL { get; set; }
        public string lineURL { get; set; }
        public float starPrice { get; set; }
        public int maxReceiveEnergy { get; set; }
        public int oneTapReceiveMail { get; set; }
        /// <summary>
        /// currency_law and isValmetiaFAQ are ints read with a fallback of 0, so an absent key
        /// gives 0 whatever the earlier value was.
        /// </summary>
        public int currency_law { get; private set; }
        public string lawA { get; private set; }
        /// <summary>
        /// The _ch members are read from keys ending in "zh_hant". The valmetiaFAQUrl and
        /// valmetiaFeedUrl members come from keys without "Url"; for example,
        /// valmetiaFAQUrl_en_test is read from "valmetiaFAQ_en_test". All of them fall back to an
        /// empty string.
        /// </summary>
        public string lawB_jp { get; private set; }
        public string lawB_jp_test { get; private set; }
        public string lawB_en { get; private set; }
        public string lawB_en_test { get; private set; }
        public string lawB_ch { get; private set; }
        public string lawB_ch_test { get; private set; }
        public int isValmetiaFAQ { get; private set; }
        public string valmetiaFAQUrl_jp { get; private set; }
        public string valmetiaFAQUrl_jp_test { get; private set; }
        public string valmetiaFAQUrl_en { get; private set; }
        public string valmetiaFAQUrl_en_test { get; private set; }
        public string valmetiaFAQUrl_ch { get; private set; }
        public string valmetiaFAQUrl_ch_test { get; private set; }
        public string valmetiaFeedUrl_jp { get; private set; }
        public string valmetiaFeedUrl_en { get; private set; }
        public string valmetiaFeedUrl_ch { get; private set; }
        /// <summary>
        /// Update reads the two single accounts from keys spelled "officalAccount1…" and
        /// "officalAccount2…", and the backgrounds from "OfficialAccount1_bg" and
        /// "OfficialAccount2_bg". The avatar value falls back to 1 both in the constructor and in
        /// Update.
        /// </summary>
        public string officalAccout1 { get; private set; }
        public string officalAccout1_name { get; private set; }
        public int    officalAccout1_star  { get; private set; }
        public int    officalAccout1_level { get; private set; }
        public int    officalAccout1_avatar { get; private set; }
        public string officalAccout1_localMail { get; private set; }
        public string officialAccout1_bg { get; private set; }

        public string officalAccout2 { get; private set; }
        public string officalAccout2_name { get; private set; }
        public string sendAvatarLoginMail { get; private set; }
        public int    officalAccout2_star { get; private set; }
        public int    officalAccout2_level { get; private set; }
        public int    officalAccout2_avatar { get; private set; }
        public string officalAccout2_localMail { get; private set; }
        public string officialAccout2_bg { get; private set; }

        /// <summary>
        /// ParseOfficialAccounts fills these seven lists, one JSON key per list. An index refers to
        /// the same account across lists only as far as the source strings line up entry for entry.
        /// </summary>
        public List<string> officialAccouts { get; private set;}
        public List<string> officialAccout_names { get; private set;}
        public List<int>    officialAccout_stars { get; private set;}
        public List<int>    officialAccout_levels { get; private set;}
        public List<int>    officialAccout_avatars { get; private set;}
        public List<string> officialAccouts_localMails { get; private set;}
        public List<string> officialAccouts_bg { get; private set;}

        /// <summary>
        /// Update overwrites gacha10_mail and sendAvatarLoginMail with whatever GetString returns,
        /// without passing a fallback. The constructor's "event_gacha_login_reward" is therefore
        /// not used as a fallback there.
        /// </summary>
        public string gacha10_mail { get; private set; }
        /// <summary>
        /// sendAvatarCost starts at 10, but Update's fallback is 20, so after Update an absent key
        /// yields 20. The sendAvatarAdd values use fallbacks equal to their constructor defaults.
        /// </summary>
        public int sendAvatarCost { get; private set; }
        public int sendAvatarAddLogin { get; private set; }


        public int sendAvatarAdd60 { get; private set; }
        public int sendAvatarAdd360 { get; private set; }
        public int sendAvatarAdd60repeat { get; private set; }
        public int sendAvatarAdd360repeat { get; private set; }

        /// <summary>
        /// vedioAdInterval holds the JSON value times 60, minus one. The fallback of 180 gives
        /// 180*60-1 = 10799, the same as the constructor's 3*60*60-1. vedioAdTotalTimes and
        /// vedioAdRewardNum default to 4 and 1 in both places.
        /// </summary>
        public int vedioAdTotalTimes { get; private set; }
        public int vedioAdInterval { get; private set; }
        public int vedioAdRewardNum { get; private set; }

        /// <summary>
        /// These are static fields, shared across all instances. Neither the constructor nor Update
        /// assigns them.
        /// </summary>
        public static int NormalHeadNum = 9;
        public static int GiftHeadNum = 999;


        public float pipeItemMoveDuration { get; private set; }

        /// <summary>
        /// treasureBlood and treasureLevels default to 10 and 5, both in the constructor and as
        /// Update's fallbacks.
        /// </summary>
        public int treasureBlood { get; private set; }
        public int treasureLevels { get; private set; }

        /// <summary>
        /// Each Update call adds up to five ids here, read from keys newUserLocalMail1 through
        /// newUserLocalMail5, skipping empty ones. IsNewUserLocalMail searches this list.
        /// </summary>
        public List<string> newUserLocalMails { get; private set; }

        /// <summary>
        /// These three are read from capitalised keys "SkipNoticeTime", "HotUpdateLevel" and
        /// "SuperReviveLimit". Their fallbacks of 1, 5 and 9999 equal the constructor values.
        /// </summary>
        public int skipNoticeTime { get; private set; }
        public int hotUpdateLevel { get; private set; }
        public int superReviveLimit { get; private set; }

        /// <summary>
        /// autoSerialReward is false after construction, and Update falls back to false, so the key
        /// must be present and true to turn it on.
        /// </summary>
        public bool autoSerialReward { get; set; }

        /// <summary>
        /// Returns true only for a non-empty id found by List.Contains, which uses exact,
        /// case-sensitive string equality. A null or empty id returns false before the list is
        /// read. For example, if Update read only "m1", then "m1" gives true and "M1" gives false.
        /// </summary>
        public bool IsNewUserLocalMail(string mid)
        {
            if (!String.IsNullOrEmpty(mid))
            {
                if (newUserLocalMails.Contains(mid))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the built-in defaults. The lists must be created here because Update and
        /// ParseOfficialAccounts add to them instead of assigning new ones, and IsNewUserLocalMail
        /// calls Contains on newUserLocalMails.
        /// </summary>
        public Settings()
        {
            snapInDuration = 0.2f;
            snapBackDuration = 0.1f;
            dissolveDuration = 0.4f;
            moveDuration = 0.1f;
            moveSpeedFlag = false;
            scrollDuration = 0.5f;

            bulletAnimationDelay = 0.1f;
            bombAnimationDelay = 0.1f;
            rainbowAnimationDelay = 0.1f;
            rainbulletAnimationDelay = 0.2f;
            rainbombAnimationDelay = 0.2f;
            rainItemSpawnDuration = 0.2f;
            magnetoCompanionAnimationDuration = 0.3f;
            objectivesBannerVisibleDuration = 1.8f;
            wonBannerVisibleDuration = 0.8f;
            swapItemBoostMoveDuration = 0.3f;
            droppableRemoveDuration = 0.3f;
            colorSorterBoostMoveDuration = 1f;
            climberMoveAnimationDuration = 0.8f;
            bossItemSpawnDelay = 0.2f;
            phaseCrossDuration = 0.15f;
            lastHurrahSpawnAnimationDuration = 0.3f;
            lastHurrahFireworksAnimationDuration = 2f;

            comboMinLength = 4;
            comboBulletLength = 5;
            comboBombLength = 6;
            comboRainbowLength = 7;

            scoreComboItem = 20;
            scoreItem = 50;
            scoreBullet = 1000;
            scoreBomb = 1500;
            scoreRainbow = 2000;
            scoreObstacleLayer = 50;
            scoreObjectiveLayer = 2500;
            scoreBossHit = 250;
            scoreUltraModifier = 1.5f;
            lastHurrahScoreMultiplier = 1.0f;

            scrollThreshold = 3;

            lifeUpdateInterval = 900;
            maxLives = 5;

            completionPercentageAlmost = 0.9f;

            companionNotCancelableUntil = 0;
            colorLimiterCompanionMovesActive = 2;
            matchoCompanionMovesActive = 2;
            companionReminderArrowMovesAmount = 2;

            urlAppStore = "";
            urlPlayStore = "";
            urlHockeyIOS = "";
            urlHockeyAndroid = "";

            movesLeftWarning = 5;
            showRateUsAfterLevel = 9;
            rateUsURL = "";

            illegalMovesBeforeShowingHint = 3;

            bombExplosions = 1;
            bombDestroysAllLayers = true;

            requestBlockDurationLives = 14400;
            requestBlockDurationInvite = 82800;
            requestBlockDurationSocial = 82800;

            boostSpeedupTime = 3600; // 60 Minuten

            levelPrecharge = 0.2f;

            prechargeFeature = PrechargeFeatureStatusId.Disabled;
            prechargeFeatureIntroductionLevel = 7;

            energyRechargeTimeSeconds = 1800;
            energyRechargeTimeSecondsAct = 1200;
            maxEnergy = 10;
            maxEnergyFacebook = 15;

            replayRequiredEnergy = 1;

            useEnergySystem = false;
            initialExtraEnergy = 5;

            acsWeightMatchable = 0.5f;
            acsWeightSwappable = 0.5f;

            emphasizeFacebookOnIntroScreen = false;
            showLoginPopupAtWorldmap = false;
            facebookRequestEnergyAmout = 10;
            energyAutoRefillAmount = 1;

            snakeMaxSteps = 9;
            snakeStepDelay = 0.2f;

            rowBursterNum = 4;
            rotateCannonRandomly = false;

            gacha_pool_index_1 = 0;
            gacha_pool_index_60 = 0;
            gacha_pool_open_60 = 60;
            gacha_pool_ticket = 0;

            avatar_skill_open_level = 0;

            companionSkillFlyHeadFlag = 0;

            friend_send_heart_interval = 6;
            friend_request_heart_interval = 0;
            loadingDuration = 2.0f;

            minVersion = null;
            updateURL = null;
            skipAnim = false;
            skipFlyBanner = false;
            forceToNextLevel = new List<int>();
            maxLevel = 0;
            sendHeartFriendPoint = 1;
            whiteList = "";
            inviteUrlJP = "";
            inviteUrlEN = "";
            inviteGift = new List<int>();
            inviteGiftReward = new List<int>();
            inviteLevelGift = new List<int>();
            inviteLevelGiftReward = new List<int>();
            excludePreBuffID = new List<int>();
            preItemUnlock = new List<int>();
            evaluateLevel = new List<int>();
            evaluateUrlAndroid = "";
            evaluateUrliOS = "";
            twitterURL = null;
            facebookURL = null;
            lineURL = null;

            starPrice = 2;
            maxReceiveEnergy = 30;
            oneTapReceiveMail = 1;
            currency_law = 0;
            lawA = "";
            lawB_jp = "";
            lawB_jp_test = "";
            lawB_en = "";
            lawB_en_test = "";
            lawB_ch = "";
            lawB_ch_test = "";
            isValmetiaFAQ = 0;
            valmetiaFAQUrl_jp = "";
            valmetiaFAQUrl_jp_test = "";
            valmetiaFAQUrl_en = "";
            valmetiaFAQUrl_en_test = "";
            valmetiaFAQUrl_ch = "";
            valmetiaFAQUrl_ch_test = "";
            valmetiaFeedUrl_jp = "";
            valmetiaFeedUrl_en = "";
            valmetiaFeedUrl_ch = "";
            officalAccout1 = "";
            officalAccout1_level = 0;
            officalAccout1_name = "";
            officalAccout1_star = 0;
            officalAccout1_avatar = 1;
            officalAccout1_localMail = "";
            officalAccout2 = "";
            officalAccout2_level = 0;
            officalAccout2_name = "";
            officalAccout2_star = 0;
            officalAccout2_avatar = 1;
            officalAccout2_localMail = "";
            officialAccouts = new List<string>();
            officialAccout_avatars = new List<int>();
            officialAccout_levels = new List<int>();
            officialAccout_stars = new List<int>();
            officialAccout_names = new List<string>();
            officialAccouts_localMails = new List<string>();
            officialAccouts_bg = new List<string>();
            sendAvatarLoginMail = "event_gacha_login_reward";
            gacha10_mail = "";
            sendAvatarCost = 10;
            sendAvatarAddLogin = 1;
            sendAvatarAdd60 = 1;
            sendAvatarAdd360 = 2;
            sendAvatarAdd60repeat = 1;
            sendAvatarAdd360repeat = 2;
            vedioAdTotalTimes = 4;
            // 3*60*60-1 is 10799, the same value Update derives from its fallback of 180.
            vedioAdInterval = 3*60*60-1;
            vedioAdRewardNum = 1;

            pipeItemMoveDuration = 0.5f;

            treasureBlood = 10;
            treasureLevels = 5;

            newUserLocalMails = new List<string>();

            skipNoticeTime = 1;
            hotUpdateLevel = 5;
            superReviveLimit = 9999;
            autoSerialReward = false;
        }

        /// <summary>
        /// Overwrites settings from a JSON node in the order written, using GetFloat, GetInt,
        /// GetBoolean or GetString with a fallback. Only the prechargeFeature parse is wrapped in
        /// try, so an exception from any other read or list parse ends Update at that point and
        /// leaves the later settings unread.
        /// </summary>
        public void Update(JSONNode data)
        {
            // Down to lastHurrahFireworksAnimationDuration, the fallback is 0. The exceptions are
            // bossItemSpawnDelay and phaseCrossDuration, which fall back to their constructor
            // values 0.2 and 0.15. So JSON lacking "snapInDuration" turns its default of 0.2 into
            // 0.
            snapInDuration              = data.GetFloat("snapInDuration", 0.0f);
            snapBackDuration            = data.GetFloat("snapBackDuration", 0.0f);
            dissolveDuration            = data.GetFloat("dissolveDuration", 0.0f);
            moveDuration                = data.GetFloat("moveDuration", 0.0f);
            moveSpeedFlag = data.GetBoolean("moveSpeedFlag", false);
            bulletAnimationDelay        = data.GetFloat("bulletAnimationDelay", 0.0f);
            bombAnimationDelay          = data.GetFloat("bombAnimationDelay", 0.0f);
            rainbowAnimationDelay       = data.GetFloat("rainbowAnimationDelay", 0.0f);
            rainbulletAnimationDelay    = data.GetFloat("rainbulletAnimationDelay", 0.0f);
            rainbombAnimationDelay      = data.GetFloat("rainbombAnimationDelay", 0.0f);
            rainItemSpawnDuration       = data.GetFloat("rainItemSpawnDuration", 0.0f);
            magnetoCompanionAnimationDuration       = data.GetFloat("magnetoCompanionAnimationDuration", 0.0f);
            objectivesBannerVisibleDuration         = data.GetFloat("objectivesBannerVisibleDuration", 0.0f);
            wonBannerVisibleDuration                = data.GetFloat("wonBannerVisibleDuration", 0.0f);
            swapItemBoostMoveDuration               = data.GetFloat("swapItemBoostMoveDuration", 0.0f);
            droppableRemoveDuration                 = data.GetFloat("droppableRemoveDuration", 0.0f);
            colorSorterBoostMoveDuration            = data.GetFloat("colorSorterBoostMoveDuration", 0.0f);
            climberMoveAnimationDuration            = data.GetFloat("climberMoveAnimationDuration", 0.0f);
            bossItemSpawnDelay                      = data.GetFloat("bossItemSpawnDelay", 0.2f);
            phaseCrossDuration                      = data.GetFloat("phaseCrossDuration", 0.15f);
            lastHurrahSpawnAnimationDuration        = data.GetFloat("lastHurrahSpawnAnimationDuration", 0.0f);
            lastHurrahFireworksAnimationDuration    = data.GetFloat("lastHurrahFireworksAnimationDuration", 0.0f);

            comboMinLength              = data.GetInt("comboMinLength", 0);
            comboBulletLength           = data.GetInt("comboBulletLength", 0);
            comboBombLength             = data.GetInt("comboBombLength", 0);
            comboRainbowLength          = data.GetInt("comboRainbowLength", 0);

            scoreComboItem              = data.GetInt("scoreComboItem", 0);
            scoreItem                   = data.GetInt("scoreItem", 0);
            scoreBullet                 = data.GetInt("scoreBullet", 0);
            scoreBomb                   = data.GetInt("scoreBomb", 0);
            scoreRainbow                = data.GetInt("scoreRainbow", 0);
            scoreObstacleLayer          = data.GetInt("scoreObstacleLayer", 0);
            scoreObjectiveLayer         = data.GetInt("scoreObjectiveLayer", 0);
            scoreBossHit                = data.GetInt("scoreBossHit", 0);
            scoreUltraModifier          = data.GetFloat("scoreUltraModifier", 0.0f);
            scrollThreshold             = data.GetInt("scrollThreshold", 0);

            // lastHurrahScoreMultiplier starts at 1.0 but becomes 0 when its key is absent.
            lastHurrahScoreMultiplier   = data.GetFloat("lastHurrahScoreMultiplier", 0.0f);

            lifeUpdateInterval          = data.GetInt("lifeUpdateInterval", 0);
            maxLives                    = data.GetInt("maxLives", 0);

            completionPercentageAlmost  = data.GetFloat("completionPercentageAlmost", 0.0f);

            companionNotCancelableUntil             = data.GetInt("companionNotCancelableUntil", 0);
            colorLimiterCompanionMovesActive        = data.GetInt("colorLimiterCompanionMovesActive", 0);
            matchoCompanionMovesActive              = data.GetInt("matchoCompanionMovesActive", 0);
            companionReminderArrowMovesAmount       = data.GetInt("companionReminderArrowMovesAmount", 0);
            
            urlAppStore = data.GetString("urlAppStore");
            urlPlayStore = data.GetString("urlPlayStore");
            urlHockeyIOS = data.GetString("urlHockeyIOS");
            urlHockeyAndroid = data.GetString("urlHockeyAndroid");

            movesLeftWarning            = data.GetInt("movesLeftWarning", 0);
            showRateUsAfterLevel        = data.GetInt("showRateUsAfterLevel", 0);

            illegalMovesBeforeShowingHint   = data.GetInt("illegalMovesBeforeShowingHint", 0);

            bombExplosions                  = data.GetInt("bombExplosions", 0);
            bombDestroysAllLayers           = data.GetBoolean("bombDestroysAllLayers", false);

            requestBlockDurationLives       = data.GetInt("requestBlockDurationLives", 0);
            requestBlockDurationInvite      = data.GetInt("requestBlockDurationInvite", 0);
            requestBlockDurationSocial      = data.GetInt("requestBlockDurationSocial", 0);

            boostSpeedupTime                = data.GetInt("boostSpeedupTime", 0);

            levelPrecharge                  = data.GetFloat("levelPrecharge", 0.0f);

            prechargeFeatureIntroductionLevel = data.GetInt("prechargeFeatureIntroductionLevel", 0);
            // The string under "prechargeFeature", or "Disabled" when the key is absent, goes to
            // EnumUtils.ParseEnum. An absent key therefore resets the value to Disabled. Any
            // exception is caught and dropped, leaving prechargeFeature as it was before this
            // call, and Update carries on.
            try
            {
                prechargeFeature = EnumUtils.ParseEnum<PrechargeFeatureStatusId>(
                    data.GetString("prechargeFeature", PrechargeFeatureStatusId.Disabled.ToString()));
            }
            catch
            {
                // ignored
            }

            // From here to energyAutoRefillAmount, each read passes the member's current value as
            // fallback. Constructor defaults such as 1800 seconds and maxEnergy 10, or values set
            // by an earlier Update, survive when a key is missing.
            energyRechargeTimeSeconds = data.GetInt("energyRechargeTimeSeconds", energyRechargeTimeSeconds);
            energyRechargeTimeSecondsAct = data.GetInt("energyRechargeTimeSecondsAct", energyRechargeTimeSecondsAct);
            maxEnergy = data.GetInt("maxEnergy", maxEnergy);
            maxEnergyFacebook = data.GetInt("maxEnergyFacebook", maxEnergyFacebook);

            replayRequiredEnergy = data.GetInt("replayRequiredEnergy", replayRequiredEnergy);
            
            useEnergySystem = data.GetBoolean("useEnergySystem", useEnergySystem);
            initialExtraEnergy = data.GetInt("initialExtraEnergy", initialExtraEnergy);
            acsWeightMatchable = data.GetFloat("acsWeightMatchable", acsWeightMatchable);
            acsWeightSwappable = data.GetFloat("acsWeightSwappable", acsWeightSwappable);
            
            emphasizeFacebookOnIntroScreen = data.GetBoolean("emphasizeFacebookOnIntroScreen", emphasizeFacebookOnIntroScreen);
            showLoginPopupAtWorldmap = data.GetBoolean("showLoginPopupAtWorldmap", showLoginPopupAtWorldmap);
            facebookRequestEnergyAmout = data.GetInt("facebookRequestEnergyAmout", facebookRequestEnergyAmout);
            energyAutoRefillAmount = data.GetInt("energyAutoRefillAmount", energyAutoRefillAmount);
            
            snakeMaxSteps = data.GetInt("snakeMaxSteps", snakeMaxSteps);
            snakeStepDelay = data.GetFloat("snakeStepDelay", snakeStepDelay);

            rotateCannonRandomly = data.GetBoolean("rotateCannonRandomly", rotateCannonRandomly);

            avatar_skill_open_level             = data.GetInt("SkillunlockLevel", avatar_skill_open_level);

            gacha_pool_index_1                  = data.GetInt("gacha_normal", gacha_pool_index_1);
            gacha_pool_index_60                 = data.GetInt("gacha_60", gacha_pool_index_60);
            gacha_pool_open_60                  = data.GetInt("gacha_open_60", gacha_pool_open_60);
            gacha_pool_ticket                   = data.GetInt("gacha_pool_ticket", gacha_pool_ticket);

            companionSkillFlyHeadFlag           = data.GetInt("companion_skill_head", companionSkillFlyHeadFlag);

            friend_send_heart_interval          = data.GetInt("friend_send_heart_interval", friend_send_heart_interval);
            friend_request_heart_interval       = data.GetInt("friend_request_heart_interval", friend_request_heart_interval);
            // loadingDuration falls back to the fixed 2.0, which equals the constructor value,
            // rather than to its current value.
            loadingDuration                     = data.GetFloat("loadingDuration", 2.0f);

            minVersion = data.GetString("minVersion", "");
            maxVersion = data.GetString("maxVersion", "");
            // updateURL is read from "updateURLAndroid" on every platform, while minVersion and
            // maxVersion fall back to an empty string.
            updateURL = data.GetString("updateURLAndroid");

            // Uses "rateUsURLJp" only when Language.SystemLanguageISOCode maps
            // Application.systemLanguage to "jp". Any other result uses "rateUsURLEn".
            if (Language.SystemLanguageISOCode(Application.systemLanguage) == "jp")
            {
                rateUsURL = data.GetString("rateUsURLJp");
            }
            else
            {
                rateUsURL = data.GetString("rateUsURLEn");
            }

            // These booleans fall back to false rather than to their current values.
            skipAnim = data.GetBoolean("skipAnim", false);
            autoSerialReward = data.GetBoolean("autoSerialReward", false);
            skipFlyBanner = data.GetBoolean("skipFlyBanner", false);
            // This parses the same way as ReadIntList. The string is split on commas, empty pieces
            // are skipped, and each remaining piece goes through int.Parse. For example, "3,,7,"
            // adds 3 and then 7. int.Parse accepts surrounding spaces such as " 7" but throws on a
            // piece like "7a".
            string forcetonext = data.GetString("forceToNextLevel");
            if (!String.IsNullOrEmpty(forcetonext))
            {
                foreach (string s in forcetonext.Split(','))
                {
                    if (!String.IsNullOrEmpty(s))
                    {
                        forceToNextLevel.Add(int.Parse(s));
                    }
                }
            }
            // Both fall back to 0, so sendHeartFriendPoint's constructor value of 1 is lost when
            // its key is absent.
            maxLevel = data.GetInt("maxLevel", 0);
            sendHeartFriendPoint = data.GetInt("sendHeartFriendPoint", 0);

            // whiteList keeps its current value when its key is absent, while the two invite URLs
            // fall back to an empty string.
            whiteList = data.GetString("whiteList", whiteList);
            inviteUrlJP = data.GetString("inviteUrlJP", "");
            inviteUrlEN = data.GetString("inviteUrlEN", "");

            string strInviteGift = data.GetString("inviteGift");
            if (!String.IsNullOrEmpty(strInviteGift))
            {
                foreach (string s in strInviteGift.Split(','))
                {
                    if (!String.IsNullOrEmpty(s))
                    {
                        inviteGift.Add(int.Parse(s));
                    }
                }
            }

            // Each call appends to the list object passed in, which for these three is the
            // instance list created in the constructor.
            ReadIntList(data, "inviteGiftReward", inviteGiftReward);
            ReadIntList(data, "inviteLevelGift", inviteLevelGift);
            ReadIntList(data, "inviteLevelGiftReward", inviteLevelGiftReward);

            string strExcludePreBuff = data.GetString("excludePreBuffID");
            if (!String.IsNullOrEmpty(strExcludePreBuff))
            {
                foreach (string s in strExcludePreBuff.Split(','))
                {
                    if (!String.IsNullOrEmpty(s))
                    {
                        excludePreBuffID.Add(int.Parse(s));
                    }
                }
            }
            string strPreItemUnlock = data.GetString("preItemUnlock");
            if (!String.IsNullOrEmpty(strPreItemUnlock))
            {
                foreach (string s in strPreItemUnlock.Split(','))
                {
                    if (!String.IsNullOrEmpty(s))
                    {
                        preItemUnlock.Add(int.Parse(s));
                    }
                }
            }

            // The key is "EvaluateLevel", capitalised, unlike the member name.
            string strEvaluateLevel = data.GetString("EvaluateLevel");
            if (!String.IsNullOrEmpty(strEvaluateLevel))
            {
                foreach (string s in strEvaluateLevel.Split(','))
                {
                    if (!String.IsNullOrEmpty(s))
                    {
                        evaluateLevel.Add(int.Parse(s));
                    }
                }
            }
            evaluateUrlAndroid = data.GetString("EvaluateUrlAndroid");
            evaluateUrliOS = data.GetString("EvaluateUrliOS");

            twitterURL                  = data.GetString("twitterURL");
            facebookURL                 = data.GetString("facebookURL");
            lineURL                     = data.GetString("lineURL");

            // These three keep their current values when absent: by default starPrice 2,
            // maxReceiveEnergy 30 and oneTapReceiveMail 1.
            starPrice = data.GetFloat("starPrice", starPrice);
            maxReceiveEnergy = data.GetInt("maxReceiveEnergy", maxReceiveEnergy);
            oneTapReceiveMail = data.GetInt("oneTapReceiveMail", oneTapReceiveMail);
            // The law and FAQ values below fall back to 0 or an empty string, not to what they
            // held before.
            currency_law = data.GetInt("currency_law", 0);
            lawB_jp_test = data.GetString("lawB_jp_test", "");
            valmetiaFAQUrl_jp_test = data.GetString("valmetiaFAQ_jp_test", "");
            lawB_jp = data.GetString("lawB_jp", "");
            valmetiaFAQUrl_jp = data.GetString("valmetiaFAQ_jp", "");
            valmetiaFeedUrl_jp = data.GetString("valmetiaFeed_jp", "");
            lawB_en_test = data.GetString("lawB_en_test", "");
            valmetiaFAQUrl_en_test = data.GetString("valmetiaFAQ_en_test", "");
            lawB_en = data.GetString("lawB_en", "");
            valmetiaFAQUrl_en = data.GetString("valmetiaFAQ_en", "");
            valmetiaFeedUrl_en = data.GetString("valmetiaFeed_en", "");
            lawB_ch_test = data.GetString("lawB_zh_hant_test", "");
            valmetiaFAQUrl_ch_test = data.GetString("valmetiaFAQ_zh_hant_test", "");
            lawB_ch = data.GetString("lawB_zh_hant", "");
            valmetiaFAQUrl_ch = data.GetString("valmetiaFAQ_zh_hant", "");
            valmetiaFeedUrl_ch = data.GetString("valmetiaFeed_zh_hant", "");
            lawA = data.GetString("lawA", "");
            isValmetiaFAQ = data.GetInt("isValmetiaFAQ", 0);
            officalAccout1 = data.GetString("officalAccount1", "");
            officalAccout1_name = data.GetString("officalAccount1_name", "");
            officalAccout1_star = data.GetInt("officalAccount1_star", 0);
            officalAccout1_level = data.GetInt("officalAccount1_level", 0);
            officalAccout1_avatar = data.GetInt("officalAccount1_avatar", 1);
            // The local-mail values are read without a fallback argument, unlike their neighbours,
            // which fall back to an empty string, 0 or 1.
            officalAccout1_localMail = data.GetString("officalAccount1_localmail");
            officialAccout1_bg = data.GetString("OfficialAccount1_bg", "");
            officalAccout2 = data.GetString("officalAccount2", "");
            officalAccout2_name = data.GetString("officalAccount2_name", "");
            officalAccout2_star = data.GetInt("officalAccount2_star", 0);
            officalAccout2_level = data.GetInt("officalAccount2_level", 0);
            officalAccout2_avatar = data.GetInt("officalAccount2_avatar", 1);
            officalAccout2_localMail = data.GetString("officalAccount2_localmail");
            officialAccout2_bg = data.GetString("OfficialAccount2_bg", "");

            // Fills the seven official-account lists from their comma-separated keys after the two
            // single accounts are read.
            ParseOfficialAccounts(data);

            gacha10_mail = data.GetString("gacha10_mail");
            sendAvatarLoginMail = data.GetString("sendAvatarLoginMail");
            sendAvatarCost = data.GetInt("sendAvatarCost", 20);
            sendAvatarAddLogin = data.GetInt("sendAvatarAddLogin", 1);
            sendAvatarAdd60 = data.GetInt("sendAvatarAdd60", 1);
            sendAvatarAdd360 = data.GetInt("sendAvatarAdd360", 2);
            sendAvatarAdd60repeat = data.GetInt("sendAvatarAdd60repeat", 1);
            sendAvatarAdd360repeat = data.GetInt("sendAvatarAdd360repeat", 2);
            vedioAdTotalTimes = data.GetInt("vedioAdTotalTimes", 4);
            // For example, a JSON value of 120 gives 120*60-1 = 7199, and an absent key gives
            // 180*60-1 = 10799.
            vedioAdInterval = data.GetInt("vedioAdInterval", 180) * 60 - 1;
            vedioAdRewardNum = data.GetInt("vedioAdRewardNum", 1);

            pipeItemMoveDuration = data.GetFloat("pipeItemMoveDuration", 0.5f);
            
            treasureBlood = data.GetInt("treasureBlood", 10);
            treasureLevels = data.GetInt("treasureLevels", 5);

            // The five keys are checked in order and empty values are skipped. If only
            // "newUserLocalMail2" is set, the list gains one entry. The same id under two keys is
            // added twice.
            string lm = data.GetString("newUserLocalMail1", "");
            if (!String.IsNullOrEmpty(lm))
            {
                newUserLocalMails.Add(lm);
            }
            lm = data.GetString("newUserLocalMail2", "");
            if (!String.IsNullOrEmpty(lm))
            {
                newUserLocalMails.Add(lm);
            }
            lm = data.GetString("newUserLocalMail3", "");
            if (!String.IsNullOrEmpty(lm))
            {
                newUserLocalMails.Add(lm);
            }
            lm = data.GetString("newUserLocalMail4", "");
            if (!String.IsNullOrEmpty(lm))
            {
                newUserLocalMails.Add(lm);
            }
            lm = data.GetString("newUserLocalMail5", "");
            if (!String.IsNullOrEmpty(lm))
            {
                newUserLocalMails.Add(lm);
            }

            skipNoticeTime = data.GetInt("SkipNoticeTime", 1);
            hotUpdateLevel = data.GetInt("HotUpdateLevel", 5);
            superReviveLimit = data.GetInt("SuperReviveLimit", 9999);
        }

        /// <summary>
        /// Adds the numbers of the comma-separated string under key to list.
        /// </summary>
        private static void ReadIntList(JSONNode data, string key, List<int> list)
        {
            // A missing or empty string adds nothing. Otherwise "10,20" appends 10 and then 20
            // after any numbers the list already holds. A non-integer piece makes int.Parse throw
            // out of this method and out of Update.
            string str = data.GetString(key);
            if (!String.IsNullOrEmpty(str))
            {
                foreach (string s in str.Split(','))
                {
                    if (!String.IsNullOrEmpty(s))
                    {
                        list.Add(int.Parse(s));
                    }
                }
            }
        }

        /// <summary>
        /// Reads seven keys, "OfficialAccounts" through "OfficialAccount_bg". Each is split on
        /// commas with empty pieces dropped. Accounts, names, local mails and backgrounds are
        /// stored as strings, and avatars, levels and stars pass through int.Parse. Because each
        /// key drops its own empty pieces, "a,,b" with names "x,y" still puts b and y at index 1.
        /// </summary>
        private void ParseOfficialAccounts(JSONNode data)
        {
            string accs = data.GetString("OfficialAccounts");
            if (!String.IsNullOrEmpty(accs))
            {
                // String pieces are stored exactly as split, so a space after a comma stays part
                // of the entry. The int lists do not keep it, because int.Parse accepts
                // surrounding spaces.
                foreach (string s in accs.Split(','))
                {
                    if (!String.IsNullOrEmpty(s))
                    {
                        officialAccouts.Add(s);
                    }
                }
            }

            accs = data.GetString("OfficialAccount_names");
            if (!String.IsNullOrEmpty(accs))
            {
                foreach (string s in accs.Split(','))
                {
                    if (!String.IsNullOrEmpty(s))
                    {
                        officialAccout_names.Add(s);
                    }
                }
            }
            accs = data.GetString("OfficialAccount_avatars");
            if (!String.IsNullOrEmpty(accs))
            {
                foreach (string s in accs.Split(','))
                {
                    if (!String.IsNullOrEmpty(s))
                    {
                        // A non-integer avatar piece makes int.Parse throw. The exception leaves
                        // this method and Update, and the later lists and settings stay unread.
                        officialAccout_avatars.Add(int.Parse(s));
                    }
                }
            }
            accs = data.GetString("OfficialAccount_levels");
            if (!String.IsNullOrEmpty(accs))
            {
                foreach (string s in accs.Split(','))
                {
                    if (!String.IsNullOrEmpty(s))
                    {
                        officialAccout_levels.Add(int.Parse(s));
                    }
                }
            }
            accs = data.GetString("OfficialAccount_stars");
            if (!String.IsNullOrEmpty(accs))
            {
                foreach (string s in accs.Split(','))
                {
                    if (!String.IsNullOrEmpty(s))
                    {
                        officialAccout_stars.Add(int.Parse(s));
                    }
                }
            }

            accs = data.GetString("OfficialAccount_localMails");
            if (!String.IsNullOrEmpty(accs))
            {
                foreach (string s in accs.Split(','))
                {   
                    if (!String.IsNullOrEmpty(s))
                    {
                        // Local-mail ids are kept as raw strings.
                        officialAccouts_localMails.Add(s);
                    }
                }
            }
            accs = data.GetString("OfficialAccount_bg");
            if (!String.IsNullOrEmpty(accs))
            {
                foreach (string s in accs.Split(','))
                {
                    if (!String.IsNullOrEmpty(s))
                    {
                        officialAccouts_bg.Add(s);
                    }
                }
            }
        }

        public bool IsInWhiteList()
        {
            return true;
        }
    }
}
