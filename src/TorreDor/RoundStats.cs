/*
 * Collects the statistics of one round: counters, per-move histories and per-item or per-boost
 * tallies. The amountCascades setter keeps amountCascadesMax at the highest value assigned since
 * the last reset. The constructor creates every collection before calling Reset, since Reset
 * clears them in place. Reset returns most counters to zero and the result to Lost.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public class RoundStats : IRoundStats
    {
        /// <summary>
        /// Backing field for amountCascades, whose setter also raises the maximum.
        /// </summary>
        private int _amountCascades;

        #region IRoundStats implementation
        public int moves {get;set;}
        public int score {get;set;}
        public int companionUsed {get;set;}
        public int movesCompanionCharged {get;set;}
		public List<int> movesCompanionChargedHistory {get;set;}
        public int companionRequiredCharge {get;set;}
        public int companionTotalCharge {get;set;}
        public int extraMovesBought {get;set;}
        public int extraBoostBought {get;set;}
        public int objectiveItemsRequired {get;set;}
        public int objectiveItemsCollected {get;set;}
        public int singleMovesCreated {get;set;}
        public int doubleMovesCreated {get;set;}
        public int bulletsCreated {get;set;}
        public int bombsCreated {get;set;}
        public int rainbowsCreated {get;set;}
        public int supersMerged {get;set;}
        public int superReviveCount { get; set; }

        public int amountCascadesMax { get; set; }
        public int amountCascades
        {
            get { return _amountCascades; }
            set
            {
                _amountCascades = value;

                // Example: setting 3, then 5, then 2 leaves amountCascades at 2 and
                // amountCascadesMax at 5.
                if (value > amountCascadesMax)
                    amountCascadesMax = value;
            }
        }
		public List<int> cascadesHistory {get;set;}
		public List<int> possibleMovesHistory {get;set;}
        public Result result {get;set;}

        public IDictionary<string, int> itemsBought { get;set;}
        public IDictionary<BoostType, int> boostsUsed { get; set; }
        public IDictionary<BoostType, int> purchasedBoostsUsed { get; set; }


        public IDictionary<string, int> prestartItems { get;set;}
        public IDictionary<string, int> stageItems { get;set;}
        public int stars {get;set;}
        public int companionPrechargeHelpersAmount { get;set;} 
         public int companionPrecharge { get;set;}
        #endregion


        public RoundStats()
        {
            movesCompanionChargedHistory = new List<int>();
			itemsBought = new Dictionary<string, int>();
            cascadesHistory = new List<int>();
            possibleMovesHistory = new List<int>();

            boostsUsed = new Dictionary<BoostType, int>();
            purchasedBoostsUsed = new Dictionary<BoostType, int>();

            prestartItems = new Dictionary<string, int>();
            stageItems = new Dictionary<string, int>();

            // Reset must run after the collections above exist, because it calls Clear on them.
            Reset();
        }

        /// <summary>
        /// Reset leaves score, extraBoostBought, companionPrecharge,
        /// companionPrechargeHelpersAmount and prestartItems untouched, so those keep their values
        /// across resets.
        /// </summary>
        public void Reset()
        {
            moves = 0;
			companionUsed = 0;
            movesCompanionCharged = -1;
			movesCompanionChargedHistory.Clear();
            companionRequiredCharge = 0;
            companionTotalCharge = 0;
            extraMovesBought = 0;
            objectiveItemsRequired = 0;
            objectiveItemsCollected = 0;
            singleMovesCreated = 0;
            doubleMovesCreated = 0;
            bulletsCreated = 0;
            bombsCreated = 0;
            rainbowsCreated = 0;
            supersMerged = 0;
            // The setter runs here, but 0 does not exceed a non-negative maximum; the maximum is
            // set to 0 explicitly further down.
            amountCascades = 0;
			cascadesHistory.Clear();
            possibleMovesHistory.Clear();

            boostsUsed.Clear();
            purchasedBoostsUsed.Clear();

            // A fresh round counts as Lost until the result is set otherwise.
            result = Result.Lost;
			itemsBought.Clear();
            stars = 0;
            amountCascadesMax = 0;
            superReviveCount = 0;

            stageItems.Clear();
        }

        public enum Result
        {
            Lost, Won, Quit
        }
    }
}
