/*
 * Merges gem colors into one random color. Execute groups Normal items that have both ItemColor
 * and ItemType by color, in first-seen order. It then picks one of those colors at random and
 * turns the items of up to two other colors into normal gems of it.
 */
using strange.extensions.command.impl;
using System.Collections.Generic;
using Entitas;

namespace TorreDor {

	public class BoostChangeAllColorCompanion : Command
	{
		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IItemFactory itemFactory { get; set; }

		public override void Execute()
		{
			Dictionary<ColorId, List<Entity>> itemList = new Dictionary<ColorId, List<Entity>>();
			List<ColorId> colorIds = new List<ColorId>();
			List<int> AreaODL = new List<int>
			{
				CId.ItemColor,
				CId.ItemType
			};
			var items = board.FindItemListWithComponent(LayerId.Items, AreaODL);
			ItemColor itemColor = null;
			List<Entity> entityList = null;
			foreach (var item in items)
			{
				var itemType = item.GetComponent<ItemType>(CId.ItemType);
				if (itemType.id == ItemTypeId.Normal)
				{
					itemColor = item.GetComponent<ItemColor>(CId.ItemColor);
					if (colorIds.Contains(itemColor.id))
					{
						entityList = itemList[itemColor.id];
						entityList.Add(item);
					}
					else
					{
						colorIds.Add(itemColor.id);
						entityList = new List<Entity>();
						entityList.Add(item);
						itemList[itemColor.id] = entityList;
					}
				}
			}

			// With one color or none there is nothing to merge. Example: colors seen A, B, C, D
			// with C picked leaves A, B, D; items of A and B become C, and D stays.
			if (colorIds.Count > 1)
			{
				int randomIndex = UnityEngine.Random.Range(0, colorIds.Count);
				ColorId colorId = colorIds[randomIndex];
				colorIds.Remove(colorId);
				entityList = null;
				Entity entity = null;
				for (int i = 0; i < colorIds.Count; i++)
				{
					// Only the first two remaining colors, in first-seen order, are converted.
					if (i >= 2)
					{
						break;
					}
					ColorId colorIdx = colorIds[i];
					entityList = itemList[colorIdx];
					for (int j = 0; j < entityList.Count; ++j)
					{
						entity = entityList[j];
						var boardPosition = entity.GetComponent<BoardPosition>(CId.BoardPosition);
						// Items without a BoardPosition are left unchanged.
						if (boardPosition != null)
						{
							itemFactory.InitNormalGem(entity, boardPosition.index, colorId);
						}
					}
				}
			}
		}
	}
}
