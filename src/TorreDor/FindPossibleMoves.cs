/*
 * Passes the injected move list, indices and quitEarly flag to the possible-moves helper, which
 * appends the moves it finds to that list.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;

namespace TorreDor {
	public class FindPossibleMoves : Command {
		[Inject]
		public IList<PossibleMove> possibleMoves { get; set; }

		[Inject]
		public IList<int> indices { get; set; }

		[Inject]
		public bool quitEarly { get; set; }

		[Inject]
		public IFindPossibleMovesHelper findPossibleMoves { get; set; }

		public override void Execute() {
			findPossibleMoves.Execute(possibleMoves, indices, quitEarly);
		}
	}
}
