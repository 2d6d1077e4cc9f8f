/*
 * Finds Items-layer entities by their ItemType component and keeps those whose type id is Dirt. It
 * hits all layers, with false, at each of their cells; items without a BoardPosition are skipped.
 */
using strange.extensions.command.impl;
using Entitas;
namespace TorreDor {
	public class BoostDissolveDirtCompanion : Command
	{
		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public HitAllLayersSignal hitAllLayers { get; set; }

		public override void Execute()
		{
			var items = board.FindItemsWithComponent(LayerId.Items, CId.ItemType);

			foreach (var item in items)
			{
				var itemType = item.GetComponent<ItemType>(CId.ItemType);
				if (itemType.id == ItemTypeId.Dirt)
				{
					var position = item.GetComponent<BoardPosition>(CId.BoardPosition);

					if (position != null)
					{

						hitAllLayers.Dispatch(position.index, false);
					}
				}
			}
		}
	}
}
