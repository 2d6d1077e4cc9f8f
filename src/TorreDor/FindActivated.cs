/*
 * Collects each entity, on any layer at any board index, that has an Activated component,
 * appending to the injected list without clearing it.
 */
using System.Collections.Generic;
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor {
	public class FindActivated : Command {
		[Inject]
		public IList<Entity> activatedItems { get; set; }

		[Inject]
		public IBoard board { get; set; }

		public override void Execute() {
			for (int i = 0; i < board.count; i++) {
				CheckItemsAt(i);
			}
		}

		private void CheckItemsAt(int index) {
			var items = board.GetItemsAt(index);
			foreach (var item in items) {
				if (item.HasComponent(CId.Activated)) {
					activatedItems.Add(item);
				}
			}
		}
	}
}
