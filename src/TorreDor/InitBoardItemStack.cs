/*
 * Builds one board cell's field, item and cover entities from level data. Each layer's type is
 * read at the cell's grid position, shifted by the board's scroll offset. Invisible cells get
 * fixed placeholder types instead. The item goes through InitItem by signal, while the field and
 * cover go straight to the factory.
 */
using System.Collections.Generic;

using strange.extensions.command.impl;

using Entitas;

namespace TorreDor
{
	public class InitBoardItemStack : Command
	{
		[Inject]
		public int index { get; set; }

		[Inject]
		public IDictionary<LayerId, Entity> entities { get; set; }

		[Inject]
		public bool isVisible { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public ILevel level { get; set; }

		[Inject]
		public InitItemSignal initItem { get; set; }

		[Inject]
		public IItemFactory itemFactory { get; set; }

		[Inject]
		public ILevelList levellist { get; set; }

		public override void Execute()
		{
			AddField(entities[LayerId.Fields]);
			AddItem(entities[LayerId.Items]);
			AddCover(entities[LayerId.Covers]);
		}

		void AddField(Entity item)
		{
			string type = isVisible ? GetItemType("fields") : "-";
			itemFactory.InitField(item, type, index, true);
		}

		void AddItem(Entity item)
		{
			string type = isVisible ? GetItemType("items") : "+";

			// Only visible normal gems ("*") are recorded in board.allNormalGemIndices.
			if (isVisible && type == "*")
			{
				board.allNormalGemIndices.Add(index);
			}
			// 金宝箱
			if (ModelInstance.Instance.acitivtyConfigService.isOpendFirstGoldBox
			    && levellist.initTreasureBoxCount == 0)
			{
				// While the first gold box activity is open and no box has yet been counted, the
				// first "t" or "p" item becomes "q". The counter increment stops any later cell
				// from being converted.
				if (type == "t" || type == "p")
				{
					type = "q";
					levellist.initTreasureBoxCount++;
				}
			}
			initItem.Dispatch(item, type, index, new InitItemOptionsVO { initFromLevelData = true });
		}

		void AddCover(Entity item)
		{
			string type = isVisible ? GetItemType("covers", "-") : "-";
			itemFactory.InitCover(item, type, index, true);
		}

		string GetItemType(string layerId, string defValue = null)
		{
			int x = board.GetGridX(index);
			int y = board.GetGridY(index) + board.scrollOffset;
			// A null layer entry returns defValue. Fields and items pass none, so their type can
			// be null, while covers fall back to "-".
			return level.GetFromLayer(layerId, "types", x, y) ?? defValue;
		}
	}
}
