/*
 * Applies an item's current color to its view once. It points the layer at the Items layer, picks
 * the sprite for the color unless useSpreteId is set, queues an UpdateColor event with the base
 * delay, and clears UpdateViewColor.
 */
using Entitas;

namespace TorreDor
{
	public class UpdateViewColorSystem : Hex4System
	{
		[Inject]
		public IColors colors { set; get; }

		protected override int[] GetTypeIds()
		{
			return new int[] { CId.ItemColor, CId.UpdateViewColor };
		}

		protected override void Process(Entity item)
		{
			ItemColor color = item.GetComponent<ItemColor>(CId.ItemColor);
			BoardItemLayer layer = item.GetComponent<BoardItemLayer>(CId.BoardItemLayer);
			if (layer != null)
			{
				layer.id = LayerId.Items;
				if (!layer.useSpreteId)
				{
					layer.spriteId = this.colors.GetSpriteId(color.id);
				}
				item.EnsureComponent(CId.UpdateLayer);
			}
			var itemEvent = new ItemEvents.Event { id = ItemEventId.UpdateColor };
			itemEvent.options["color"] = color.id;
			itemEvent.AddBaseDelay(item);

			var itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			itemEvents.events.Add(itemEvent);
			item.RemoveComponent(CId.UpdateViewColor);
		}
	}
}
