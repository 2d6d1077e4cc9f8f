/*
 * Runs the base post-swap step, then counts down the move delay on each item that has
 * DelayMovesShooting. When the delay reaches zero, it swaps the delay for Triggered plus the same
 * components that ReplaceSkillLineCompanion_S removes when it places the item.
 */
using Entitas;

namespace TorreDor {
	class PostSwapLineCompanion : PostSwapCompanion
	{
		public override void Execute ()
		{
			base.Execute ();
			foreach (Entity e in board.FindItemsWithComponent(LayerId.Items, CId.DelayMovesShooting)) {
				if (e != null) {
					var delayMove = e.GetComponent<DelayMovesShooting> (CId.DelayMovesShooting);
					// The guard keeps the counter from going below zero, so a delay that is
					// already 0 skips the decrement and is released on this pass.
					if (delayMove.deltaMoves > 0) {
						delayMove.deltaMoves -= 1;
					}
					// Example: a delay of 3 set by ReplaceSkillLineCompanion_S becomes 2, 1 and
					// then 0 over three calls, and the item is re-enabled only on the third call.
					if (delayMove.deltaMoves == 0) {
						e.RemoveComponent (CId.DelayMovesShooting);
						e.AddComponent (CId.Triggered);
						e.AddComponent (CId.Swappable);
						e.AddComponent (CId.AlwaysSwappable);
						e.AddComponent (CId.Eatable);
						e.AddComponent (CId.Activatable);
						e.AddComponent (CId.AutoMerging);
						e.AddComponent (CId.BulletShooting);
						e.AddComponent (CId.Dissolvable);

                        e.AddComponent(CId.ActivateOnceOnHit);
                        e.AddComponent(CId.ToActivateOnceOnHit);
                        e.AddComponent(CId.DissolveAfterActivation);
					}
				}
			}
		}
	}

}
