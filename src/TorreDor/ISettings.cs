/*
 * Declares the full set of game settings as one object that is also IUpdateable, so a single
 * Update(JSONNode) call is the declared way to refresh everything from JSON. The members fall into
 * groups: float animation durations and delays, int combo lengths and scores, gameplay and economy
 * limits, link and text strings, and the official-account data in both scalar and list form.
 * Get-only members can change through this interface only via Update. Members with setters can
 * also be overwritten by any code that holds the interface. IsInWhiteList and IsNewUserLocalMail
 * return yes-or-no answers instead of raw values.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface ISettings : IUpdateable
    {
        /// <summary>
        /// These timing values are floats, and the interface does not give their unit, so check the
        /// implementation before mixing them with int time settings such as
        /// energyRechargeTimeSeconds.
        /// </summary>
        float snapInDuration { get; }
        float snapBackDuration { get; }
        float dissolveDuration { get; }
        float loadingDuration { get; }
        float moveDuration { get; }
        bool moveSpeedFlag { get; }
        float scrollDuration { get; }
        float bulletAnimationDelay { get; }
        float bombAnimationDelay { get; }
        float rainbowAnimationDelay { get; }
        float rainbulletAnimationDelay { get; }
        float rainbombAnimationDelay { get; }
        float rainItemSpawnDuration { get; }
        float magnetoCompanionAnimationDuration { get; }
        float lastHurrahSpawnAnimationDuration { get; }
        float lastHurrahFireworksAnimationDuration { get; }
        float climberMoveAnimationDuration { get; }
        float objectivesBannerVisibleDuration { get; }
        float wonBannerVisibleDuration { get; }
        float swapItemBoostMoveDuration { get; }
        float droppableRemoveDuration { get; }
        float colorSorterBoostMoveDuration { get; }
        float bossItemSpawnDelay { get; }
        float phaseCrossDuration { get; }

        /// <summary>
        /// The four combo lengths are plain ints, and nothing here enforces an order between them,
        /// so any comparison against them depends entirely on the values that are loaded.
        /// </summary>
        int comboMinLength { get; }
        int comboBulletLength { get; }
        int comboBombLength { get; }
        int comboRainbowLength { get; }


        /// <summary>
        /// Scores are ints, but the two multipliers below are floats, so an int score multiplied by
        /// scoreUltraModifier or lastHurrahScoreMultiplier gives a float that callers must round or
        /// cast back themselves.
        /// </summary>
        int scoreComboItem { get; }
        int scoreItem { get; }
        int scoreBullet { get; }
        int scoreBomb { get; }
        int scoreRainbow { get; }
        int scoreObstacleLayer { get; }
        int scoreObjectiveLayer { get; }
        int scoreBossHit { get; }
        float scoreUltraModifier { get; }
        float lastHurrahScoreMultiplier { get; }

        /// <summary>
        /// Every member from here down to friend_request_heart_interval has a setter, so unlike the
        /// durations and scores above, it can be changed at runtime by any holder of the interface.
        /// </summary>
        int scrollThreshold { get; set; }
        int lifeUpdateInterval { get; set; }
        int maxLives { get; set; }
        float completionPercentageAlmost { get; set; }
        int companionNotCancelableUntil { get; set; }
        int colorLimiterCompanionMovesActive { get; set; }
        int matchoCompanionMovesActive { get; set; }
        int companionReminderArrowMovesAmount { get; set; }

        string urlAppStore { get; set; }
        string urlPlayStore { get; set; }
        string urlHockeyIOS { get; set; }
        string urlHockeyAndroid { get; set; }
        int movesLeftWarning { get; set; }

        int showRateUsAfterLevel { get; set; }
        string rateUsURL { get; set; }

        int illegalMovesBeforeShowingHint { get; set; }
        int bombExplosions { get; set; }
        bool bombDestroysAllLayers { get; set; }

        int requestBlockDurationLives { get; set; }
        int requestBlockDurationInvite { get; set; }
        int requestBlockDurationSocial { get; set; }

        int boostSpeedupTime { get; set; }
        float levelPrecharge { get; set; }

        PrechargeFeatureStatusId prechargeFeature { get; set; }
        int prechargeFeatureIntroductionLevel { get; set; }
        int energyRechargeTimeSeconds { get; set; }
        int energyRechargeTimeSecondsAct { get; set; }
        int maxEnergy { get; set; }
        int maxEnergyFacebook { get; set; }
        int maxCoin { get; set; }
        int replayRequiredEnergy { get; set; }
        bool useEnergySystem { get; set; }
        float acsWeightMatchable { get; set; }
        float acsWeightSwappable { get; set; }
        int initialExtraEnergy { get; set; }
        bool emphasizeFacebookOnIntroScreen { get; set; }
        bool showLoginPopupAtWorldmap { get; set; }
        int facebookRequestEnergyAmout { get; set; }
        int energyAutoRefillAmount { get; set; }

        int snakeMaxSteps { get; set; }
        float snakeStepDelay { get; set; }
        int rowBursterNum { get; set; }
        bool rotateCannonRandomly { get; set; }

        int gacha_pool_index_60 { get; set; }
        int gacha_pool_index_1 { get; set; }
        int gacha_pool_open_60 { get; set; }
        int gacha_pool_ticket { get; set; }
        int avatar_skill_open_level { get; set; }
        int companionSkillFlyHeadFlag { get; set; }
        int friend_send_heart_interval { get; set; }
        int friend_request_heart_interval { get; set; }

        /// <summary>
        /// The version bounds and the update link are get-only strings, and no parsed form is
        /// exposed, so callers must compare them as versions themselves.
        /// </summary>
        string minVersion { get; }
        string maxVersion { get; }
        string updateURL { get; }

        bool skipAnim { get; }
        bool skipFlyBanner { get; }
        /// <summary>
        /// This is a mutable List&lt;int&gt; behind a get-only property: the missing setter only
        /// stops the list reference from being replaced through this interface, not its elements
        /// from being edited.
        /// </summary>
        List<int> forceToNextLevel { get; }
        int maxLevel { get; }
        int sendHeartFriendPoint { get; }
        string whiteList { get; }
        /// <summary>
        /// The check is offered as a method next to the whiteList string, so callers ask for the
        /// answer instead of parsing that string.
        /// </summary>
        bool IsInWhiteList();


        string inviteUrlJP { get; set; }
        string inviteUrlEN { get; set; }
        /// <summary>
        /// The gift lists and their reward lists come in pairs, and nothing ties their lengths
        /// together, so code that pairs them by index must guard against mismatched counts.
        /// </summary>
        List<int> inviteGift { get; set; }
        List<int> inviteGiftReward { get; set; }
        List<int> inviteLevelGift { get; set; }
        List<int> inviteLevelGiftReward { get; set; }
        List<int> excludePreBuffID { get; set; }
        List<int> preItemUnlock { get; set; }
        List<int> evaluateLevel { get; set; }

        string evaluateUrlAndroid { get; }
        string evaluateUrliOS { get; }


        string twitterURL { get; set; }
        string facebookURL { get; set; }
        string lineURL { get; set; }

        float starPrice { get; set; }
        int maxReceiveEnergy { get; set; }
        int oneTapReceiveMail { get; set; }
        /// <summary>
        /// The lawB strings come as one per language suffix, each with a _test twin, and the
        /// interface does not choose between them, so the caller picks the variant.
        /// </summary>
        int currency_law { get; }
        string lawA { get; }
        string lawB_jp { get; }
        string lawB_jp_test { get; }
        string lawB_en { get; }
        string lawB_en_test { get; }
        string lawB_ch { get; }
        string lawB_ch_test { get; }

        /// <summary>
        /// This is declared as an int, not a bool, so callers compare it against a number, and the
        /// interface does not say which values mean enabled.
        /// </summary>
        int isValmetiaFAQ { get; }

        string valmetiaFAQUrl_jp { get; }
        string valmetiaFAQUrl_jp_test { get; }
        string valmetiaFAQUrl_en { get; }
        string valmetiaFAQUrl_en_test { get; }
        string valmetiaFAQUrl_ch { get; }
        string valmetiaFAQUrl_ch_test { get; }

        string valmetiaFeedUrl_jp { get; }
        string valmetiaFeedUrl_en { get; }
        string valmetiaFeedUrl_ch { get; }

        /// <summary>
        /// Each of the two accounts gets one scalar member per field, while the List members below
        /// hold the same kinds of field as separate lists, so matching entries depend on their
        /// indexes staying aligned.
        /// </summary>
        string officalAccout1 { get; }
        string officalAccout1_name { get; }
        int officalAccout1_star { get; }
        int officalAccout1_level { get; }
        int officalAccout1_avatar { get; }
        string officalAccout1_localMail { get; }
        string officialAccout1_bg { get; }

        string officalAccout2 { get; }
        string officalAccout2_name { get; }
        int officalAccout2_star { get; }
        int officalAccout2_level { get; }
        int officalAccout2_avatar { get; }
        string officalAccout2_localMail { get; }
        string officialAccout2_bg { get; }

        List<string> officialAccouts { get; }
        List<string> officialAccout_names { get; }
        List<int> officialAccout_stars { get; }
        List<int> officialAccout_levels { get; }
        List<int> officialAccout_avatars { get; }
        List<string> officialAccouts_localMails { get; }
        List<string> officialAccouts_bg { get; }
        string gacha10_mail { get; }
        string sendAvatarLoginMail { get; }
        int sendAvatarCost { get; }
        int sendAvatarAddLogin { get; }
        int sendAvatarAdd60 { get; }
        int sendAvatarAdd360 { get; }
        int sendAvatarAdd60repeat { get; }
        int sendAvatarAdd360repeat{ get; }

        int vedioAdTotalTimes { get; }
        int vedioAdInterval { get; }
        int vedioAdRewardNum { get; }
        float pipeItemMoveDuration { get; }

        int treasureBlood { get; }
        int treasureLevels { get; }

        /// <summary>
        /// This takes a mail id string and returns a bool, while newUserLocalMails below exposes
        /// the collection itself.
        /// </summary>
        bool IsNewUserLocalMail(string mid);

        List<string> newUserLocalMails { get; }

        int skipNoticeTime { get; }
        int hotUpdateLevel { get; }
        int superReviveLimit { get; }
        bool autoSerialReward { get; }
    }
}
