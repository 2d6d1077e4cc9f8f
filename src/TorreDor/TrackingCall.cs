/*
 * Carries the fields of one analytics event: ids, level and round results, counts of created and
 * merged pieces, purchases, boost use, currency totals and optional per-feature payloads. The
 * constructor gives the strings, the three dictionaries and appTracking non-null empty values.
 * Every other reference field, including the payload objects, arrays and Stats, stays null until
 * the sender fills it. Stats turns a list of integers into min, max, mean, median and total.
 */
using System;
using System.Collections.Generic;

namespace TorreDor
{
    public class TrackingCall
    {
        public int frinedCount;
        public int inviteFriendCount;

        public TrackingCallId id { get; set; }
        public int funnelId { get; set; }
        public string funnelName { get; set; }
        public AppTrackingData appTracking { get; set; }
        public int currentLevel { get; set; }
        public string currentLevelName { get; set; }
        public int moves { get; set; }
        public int score { get; set; }
        public int maxMoves { get; set; }
        public RoundStats.Result result { get; set; }
        public int companionUsed { get; set; }
        public int extraMovesBought { get; set; }
        public int superMovesBought { get; set; }
        public int objectiveItemsRequired { get; set; }
        public int objectiveItemsCollected { get; set; }
        public int singleMovesCreated { get; set; }
        public int doubleMovesCreated { get; set; }
        public int bulletsCreated { get; set; }
        public int bombsCreated { get; set; }
        public int rainbowsCreated { get; set; }
        public int supersMerged { get; set; }
        public int movesCompanionCharged { get; set; }
        public int averageAmountMovesBeforeCompanion { get; set; }
        public int possibleAmountCompanionCharges { get; set; }
        public Stats cascadesStats { get; set; }
        public Stats possibleMovesStats { get; set; }
        public IDictionary<string, int> itemsBought { get; set; }
        public IDictionary<BoostType, int> boostsUsed { get; set; }
        public IDictionary<BoostType, int> purchasedBoostsUsed { get; set; }
        public TrackCurrencyTransaction.TransactionData transactionData { get; set; }
        public int stars { get; set; }
        public int prechargeFriends { get; set; }
        public int[] preStageItemID { get; set; }
        public int allStars { get; set; }
        public int allDiamonds { get; set; }
        public int allCoins { get; set; }
        public int allAvatarItemNum { get; set; }
        public int allMiniNum { get; set; }
        public int[] allMiniID { get; set; }
        public int dailyMissionNum { get; set; }
        public int normalMissionNum { get; set; }
        public int energyCost { get; set; }
        public int companionSkill { get; set; }
        public int lucky_bonus { get; set; }
        public bool isGoldBonus { get; set; }
        public long saveVer { get; set; }
        public int avatarID { get; set; }
        public int skill_times { get; set; }
        public int[] itemIDofAvatar { get; set; }
        public int miniID { get; set; }
        public string level_objective { get; set; }
        public TrackGacha.TrackGachaData trackGachaData { get; set; }
        public TrackPayment.TrackPaymentData trackPaymentData { get; set; }
        public TrackBoosts.TrackBoostData trackBoostData { get; set; }
        public TrackMission.TrackMissionData trackMissionData { get; set; }
        public TrackForceUpdate.TrackForceUpdateData trackForceUpdateData { get; set; }
        public string bonus_name { get; set; }
        public int bonus_rarity { get; set; }
        public TrackPuzzle.TrackPuzzleData trackPuzzleData { get; set; }
        public TrackSocial.TrackSocialData trackSocialData { get; set; }
        public TrackChangeLan.TrackChangLangData trackLangData { get; set; }

        /// <summary>
        /// Only these members get defaults, so readers must check the other reference fields for
        /// null.
        /// </summary>
        public TrackingCall()
        {
            funnelName = "";
            currentLevelName = "";
            transactionData = null;
            itemsBought = new Dictionary<string, int>();
            boostsUsed = new Dictionary<BoostType, int>();
            purchasedBoostsUsed = new Dictionary<BoostType, int>();
            appTracking = new AppTrackingData { maxLevelName = "" };
        }

        /// <summary>
        /// Summary of one list of integer samples; every field is a truncated integer.
        /// </summary>
        public class Stats
        {
            public int min;
            public int max;
            public int mean;
            public int median;
            public int total;

            /// <summary>
            /// An empty list leaves every field at 0, and a non-empty list is sorted in place, so
            /// the caller gets its list back reordered.
            /// </summary>
            public Stats(List<int> data)
            {
                if (data.Count > 0)
                {
                    // min starts at int.MaxValue so that the first value replaces it, while max
                    // starts at the field default of 0.
                    min = int.MaxValue;
                    data.Sort();
                    // Takes the lower middle element for even counts; e.g. [4,1,3,2] sorts to
                    // [1,2,3,4], index (4-1)/2 = 1, so the median is 2.
                    median = data[(data.Count - 1) / 2];
                    foreach (int value in data)
                    {
                        total += value;
                        min = Math.Min(min, value);
                        max = Math.Max(max, value);
                    }
                    // Integer division truncates: a total of 10 over 4 values gives a mean of 2.
                    mean = total / data.Count;
                }
            }
        }
    }
}
