/*
 * Copies the score into the round stats and moves this move's cascade count into the history,
 * zeroing it. When gameWon is false, it also records the companion's charge and counts moves where
 * the companion was ready.
 */
using strange.extensions.command.impl;

namespace TorreDor {
	public class UpdatedRoundStats : Command {

		[Inject]
		public bool gameWon { get; set; }

		[Inject]
		public IRoundStats roundStats { get; set; }

		[Inject]
		public IRound round { get; set; }

		[Inject]
		public IScore score { get; set; }

		[Inject]
		public ICompanion companion{ get; set; }

		public override void Execute() {
			roundStats.score = score.amount;			
			roundStats.cascadesHistory.Add(roundStats.amountCascades);
			roundStats.amountCascades = 0;

			if (!gameWon) {
				roundStats.companionRequiredCharge = companion.requiredCharge;
				roundStats.companionTotalCharge = (int)companion.totalCharge;
				if(companion.state == CompanionState.Ready){
					roundStats.movesCompanionCharged++;
				}
			}
		}
	}
}
