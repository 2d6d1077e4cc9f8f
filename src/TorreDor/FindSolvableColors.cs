/*
 * Maps each colour to the board indices whose items carry it. Cells under a cover constraint are
 * left out, and so are cells holding a swap-blocking item when ignoreBlockedItems is set. Results
 * are added to the injected map without clearing it.
 */
using System.Collections.Generic;
using strange.extensions.command.impl;
using Alsanor.Utils;
using Entitas;

namespace TorreDor {
	public class FindSolvableColors : Command {
		[Inject]
		public IDictionary<ColorId, IList<int>> map { get; set; }

		[Inject]
		public bool ignoreBlockedItems { get; set; }

		[Inject]
		public IBoard board { get; set; }

		[Inject]
		public IItemHelper itemHelper { get; set; }

		public override void Execute() {
			for (int i = 0; i < board.count; i++) {
				CheckItemsAt(i);
			}
		}

		private void CheckItemsAt(int index) {
			var items = board.GetItemsAt(index);
			ColorId colorId = ColorId.None;
			foreach (var item in items) {
				if (ignoreBlockedItems && item.HasComponent(CId.SwapBlocking)) {
					return;
				}
				if (item.HasComponent(CId.ItemColor)) {
					// When several items at one index have a colour, the last one in the list
					// decides.
					colorId = item.GetComponent<ItemColor>(CId.ItemColor).id;
				}
			}
			if (itemHelper.IsCoverConstrain(index)) {
				return;
			}
			if (colorId != ColorId.None) {
				map.EnsureValue(colorId, typeof(List<int>));
				map[colorId].Add(index);
			}
		}
	}
}
