/*
 * Counts down DelayMovesShooting on each Items-layer entity that has it, by one per run. When
 * deltaMoves reaches zero, the component is removed and Triggered is added. The eight components
 * stripped by the delayed placement boosts are also added back. Example: deltaMoves 3 releases the
 * item on the third run.
 */
using strange.extensions.command.impl;
using Entitas;
namespace TorreDor {
	internal class BoostPostSwapBombCompanion : Command
	{
		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IItemFactory itemFactory { get; set; }

		[Inject]
		public IBoost boost { get; set; }

		public override void Execute()
		{
			var items = board.FindItemsWithComponent(LayerId.Items, CId.DelayMovesShooting);
			foreach (var item in items)
			{
				if (item != null)
				{
					DelayMovesShooting delayMovesShooting = item.GetComponent<DelayMovesShooting>(CId.DelayMovesShooting);
					if (delayMovesShooting.deltaMoves > 0)
					{
						delayMovesShooting.deltaMoves -= 1;
					}
					// An entity whose countdown is already zero is released on this run.
					if (delayMovesShooting.deltaMoves == 0)
					{
						item.RemoveComponent(CId.DelayMovesShooting);
						item.AddComponent(CId.Triggered);
						item.AddComponent(CId.Swappable);
						item.AddComponent(CId.AlwaysSwappable);
						item.AddComponent(CId.Eatable);
						item.AddComponent(CId.Activatable);
						item.AddComponent(CId.AutoMerging);
						item.AddComponent(CId.BulletShooting);
						item.AddComponent(CId.Dissolvable);
						item.AddComponent(CId.CollateralDelay);
					}
				}
			}
		}
	}
}
