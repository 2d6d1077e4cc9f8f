/*
 * Removes the ItemEventsBaseDelay component from each entity that has it and does nothing else.
 */
using Entitas;
using Alsanor.Utils;

namespace TorreDor
{
  public class RemoveItemEventsBaseDelaySystem : Hex4System
  {
    protected override int[] GetTypeIds()
    {
      return new[] { CId.ItemEventsBaseDelay };
    }

    protected override void Process(Entity item)
    {
      item.RemoveComponent(CId.ItemEventsBaseDelay);
    }
  }
}
