/*
 * Holds two systems that ensure every component id listed in an item's Reloadable component is
 * present on the item. They differ only in which component id holds the Reloadable:
 * ReloadingBeforeHandleItem or ReloadingAfterSwap. Neither system removes the component it reads,
 * so the listed ids are ensured again each time the item is processed.
 */
using Entitas;

namespace TorreDor
{
    /// <summary>
    /// Sets Reload components to an item
    /// </summary>
	public class ReloadBeforeHandleItemSystem : Hex4System
    {
        protected override int[] GetTypeIds()
        {
            return new[] { CId.ReloadingBeforeHandleItem };
        }

        protected override void Process(Entity item)
        {
            var reloading = item.GetComponent<Reloadable>(CId.ReloadingBeforeHandleItem);
            foreach (var cid in reloading.componentIdsToReload)
            {
                item.EnsureComponent(cid);
            }
        }
    }

    /// <summary>
    /// Sets Reload components to an item
    /// </summary>
    public class ReloadAfterSwap : Hex4System
    {
        /// <summary>
        /// This behaves the same as ReloadBeforeHandleItemSystem, but reads the Reloadable stored
        /// under ReloadingAfterSwap.
        /// </summary>
        protected override int[] GetTypeIds()
        {
            return new[] { CId.ReloadingAfterSwap };
        }

        protected override void Process(Entity item)
        {
            var reloading = item.GetComponent<Reloadable>(CId.ReloadingAfterSwap);
            foreach (var cid in reloading.componentIdsToReload)
            {
                item.EnsureComponent(cid);
            }
        }
    }
}
