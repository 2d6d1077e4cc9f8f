/*
 * Dispatches ResetItemSignal for each entity carrying ToBeRemoved; this system itself leaves the
 * ToBeRemoved component in place.
 */
using Entitas;

namespace TorreDor
{
  public class RemoveItemSystem : Hex4System
  {
    [Inject]
    public ResetItemSignal resetItem { get; set; }

    protected override int[] GetTypeIds()
    {
      return new[] { CId.ToBeRemoved };
    }

    protected override void Process(Entity item)
    {
      resetItem.Dispatch (item);
    }
  }
}
