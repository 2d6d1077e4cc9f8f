/*
 * At the end of a move, a Running companion whose remaining moves have reached zero returns to
 * Charging.
 */
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor{
	internal class MoveEndCompanion : Command {

		[Inject]
		public ICompanion companion { get; set; }

		[Inject]
		public IBoard board { get; set; }

		public override void Execute() {
			if(companion.remainingMoves == 0 && companion.state == CompanionState.Running) {
				companion.state = CompanionState.Charging;
			}
		}

	}
}
