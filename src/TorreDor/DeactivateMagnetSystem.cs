/*
 * Shuts down a magnet that has taken damage. It strips Damage, Blocking and SwapBlocking, then
 * queues a Deactivated event carrying the item's base delay. Removing Damage also takes the entity
 * out of this system's match.
 */
using Entitas;

namespace TorreDor
{
    public class DeactivateMagnetSystem : Hex4System
    {
        protected override int[] GetTypeIds()
        {
            return new[] {CId.Magnet, CId.Damage };
        }
        protected override void Process(Entity item){
            item.RemoveComponent(CId.Damage);
            item.RemoveComponent(CId.Blocking);
            item.RemoveComponent(CId.SwapBlocking);
            ItemEvents itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
            ItemEvents.Event itemEvent = new ItemEvents.Event() {id = ItemEventId.Deactivated};
            itemEvent.AddBaseDelay(item); 
            itemEvents.events.Add(itemEvent); 

    }    }
}
