/*
 * After each swap, counts down the delay on every items-layer entity that carries a
 * delayed-shooting component. When the delay reaches zero, the item becomes an active shooter.
 */
using Entitas;
using Alsanor.Foundation;

namespace TorreDor
{
    class PostSwapBombCompanion : PostSwapCompanion
    {
        override public void Execute()
        {
            base.Execute();
            foreach (Entity item in board.FindItemsWithComponent(LayerId.Items, CId.DelayMovesShooting))
            {
                if (item != null)
                {
                    DelayMovesShooting delayComponent = item.GetComponent<DelayMovesShooting>(CId.DelayMovesShooting);
                    // The counter never drops below zero. An item whose count is already zero is
                    // converted on this same pass. For example, deltaMoves 2 converts on the
                    // second swap.
                    if (delayComponent.deltaMoves > 0)
                    {
                        delayComponent.deltaMoves -= 1;
                    }
                    if (delayComponent.deltaMoves == 0)
                    {
                        // Removing DelayMovesShooting means each item converts only once. The
                        // added components make it triggered, swappable, eatable, activatable,
                        // auto-merging, bullet-shooting and dissolved after a single activation on
                        // hit.
                        item.RemoveComponent(CId.DelayMovesShooting);
                        item.AddComponent(CId.Triggered);
                        item.AddComponent(CId.Swappable);
                        item.AddComponent(CId.AlwaysSwappable);
                        item.AddComponent(CId.Eatable);
                        item.AddComponent(CId.Activatable);
                        item.AddComponent(CId.AutoMerging);
                        item.AddComponent(CId.BulletShooting);
                        item.AddComponent(CId.Dissolvable);
                        item.AddComponent(CId.ActivateOnceOnHit);
                        item.AddComponent(CId.ToActivateOnceOnHit);
                        item.AddComponent(CId.DissolveAfterActivation);
                    }
                }
            }
        }
    }
}
