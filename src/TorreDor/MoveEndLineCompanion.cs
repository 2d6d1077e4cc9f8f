/*
 * Runs the base move-end handling first; the extra step applies only when the companion's
 * remaining moves are exactly zero.
 */
using Entitas;
using strange.extensions.injector.api;

namespace TorreDor
{
	internal class MoveEndLineCompanion : MoveEndCompanion
	{
		[Inject]
		public IRound round { get; set; }

        public override void Execute ()
		{
			base.Execute();
			if (companion.remainingMoves == 0) {
				Entity bullet = board.FindFirstItemWithComponent (LayerId.Items, CId.DelayMovesShooting);
			}
		}
	}
}
