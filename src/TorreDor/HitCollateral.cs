/*
 * Hit variant that holds back items with CollateralDelay: rather than hitting them, it marks them
 * Triggered, queues a Triggered event with their base delay and prevents auto merging. All other
 * items get the normal hit.
 */
using Entitas;
namespace TorreDor
{
	public class HitCollateral : HitAllLayers
	{
		protected override void Hit(Entitas.Entity item)
		{
			if (item.HasComponent(CId.CollateralDelay))
			{
				ItemEvents events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
				var itemEvent = new ItemEvents.Event
				{
					id = ItemEventId.Triggered
				};
				itemEvent.AddBaseDelay(item);
				events.events.Add(itemEvent);
				item.EnsureComponent(CId.Triggered);
				item.PreventComponent(CId.AutoMerging);
			}
			else
			{
				base.Hit(item);
			}
		}
	}
}
