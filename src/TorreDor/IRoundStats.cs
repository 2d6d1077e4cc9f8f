/*
 * Statistics for one round: moves, score, companion use and charge, bought extras, objective
 * counts, created specials, cascade totals with history lists, boosts and items used, stars, super
 * revives, and a RoundStats.Result. All fields can be set and there is a single Reset call.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IRoundStats
    {
        int moves { get; set; }
        int score { get; set; }
        int companionUsed { get; set; }
        int movesCompanionCharged { get; set; }
        /// <summary>
        /// One of three int history lists, along with cascadesHistory and possibleMovesHistory.
        /// </summary>
        List<int> movesCompanionChargedHistory { get; set; }
        int companionRequiredCharge { get; set; }
        int companionTotalCharge { get; set; }

        int extraMovesBought { get; set; }
        int extraBoostBought { get; set; }

        int objectiveItemsRequired { get; set; }
        int objectiveItemsCollected { get; set; }
       
        int singleMovesCreated { get; set; }
        int doubleMovesCreated { get; set; }
        int bulletsCreated { get; set; }
        int bombsCreated { get; set; }
        int rainbowsCreated { get; set; }
        int supersMerged { get; set; }
        int amountCascades { get; set; }
        int amountCascadesMax { get; set; }
        List<int> cascadesHistory { get; set; }
        List<int> possibleMovesHistory { get; set; }
        RoundStats.Result result { get; set; }
        IDictionary<string, int> itemsBought { get; set; }
        /// <summary>
        /// Boost use is kept in two separate BoostType tallies, one for all uses and one for
        /// purchased boosts.
        /// </summary>
        IDictionary<BoostType, int> boostsUsed { get; set; }
        IDictionary<BoostType, int> purchasedBoostsUsed { get; set; }
        IDictionary<string, int> prestartItems { get; set; }
        IDictionary<string, int> stageItems { get; set; }
                
        int stars { get; set; }
        int superReviveCount { get; set; }
        int companionPrecharge { get; set; }
        int companionPrechargeHelpersAmount { get; set; }

        void Reset();
    }
}
