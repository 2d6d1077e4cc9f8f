/*
 * Promotes each entity marked Triggered to Activated by removing the one component and adding the
 * other.
 */
using Entitas;

namespace TorreDor
{
    public class ActivateTriggeredSystem : Hex4System
    {
        protected override int[] GetTypeIds()
        {
            return new int[1] { CId.Triggered };
        }

        protected override void Process(Entity item)
        {
            item.RemoveComponent(CId.Triggered);
            item.AddComponent<Activated>(CId.Activated);
        }
    }
}
