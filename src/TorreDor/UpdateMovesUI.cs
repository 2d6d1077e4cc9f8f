/*
 * Command that sends the remaining move count to the UI: e.g. maxMoves 20 with 5 moves used and 2
 * placed gives 13; a maxMoves of 0 or less sends -1.
 */
using strange.extensions.command.impl;

namespace TorreDor {

	public class UpdateMovesUI : Command {
		[Inject]
		public IRound round { get; set; }

		[Inject]
		public MovesUpdatedSignal movesUpdated { get; set; }
		
		[Inject]
		public ILastHurrah lastHurrah { get; set; }

		public override void Execute() {

            int moves = round.maxMoves > 0 ?
                   round.maxMoves - round.moves - lastHurrah.movesPlaced : -1;

            movesUpdated.Dispatch(moves);
        }
    }

}
