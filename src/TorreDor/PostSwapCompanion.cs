/*
 * After each swap, lowers the companion's remaining moves by one, stopping at zero. Move-limited
 * companion effects count down this way, and MoveEndCompanion later acts on the zero.
 */
using UnityEngine;
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor{
	internal class PostSwapCompanion : Command {

		[Inject]
		public ICompanion companion { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IItemFactory itemFactory { get; set; }

		public override void Execute() {
			DecreaseRemainingMoves();
		}

		protected void DecreaseRemainingMoves()
		{
			if(companion.remainingMoves > 0){
				companion.remainingMoves--;
			}
		}
    }
}
