/*
 * Marks every activatable item that is not yet activated, gives each a random item-event delay
 * scaled by the fireworks duration, and prevents hit and destroy stopping for all items at its
 * index. It returns true when at least one item was activated.
 */
using Alsanor.Utils;
using Entitas;

namespace TorreDor {
	static class LastHurrahHelper {
		public static bool ActivateItems(IBoard board, ISettings settings) {
			var activateCount = false;
			var indices = board.allIndices;
			for (int i = 0, indicesCount = indices.Count; i < indicesCount; i++) {
				var index = indices[i];

				var item = board.GetItemAt(LayerId.Items, index);
				if (item.HasComponent(CId.Activatable) && !item.HasComponent(CId.Activated)) {
					item.AddComponent<Activated>(CId.Activated);
					var itemEventsBaseDelay = item.EnsureComponent<Delay>(CId.ItemEventsBaseDelay);
					itemEventsBaseDelay.delay = SeededRandom.NextFloat() * settings.lastHurrahFireworksAnimationDuration;

					var hitAndDestroableItems = board.GetItemsAt(index);
					for (int j = 0; j < hitAndDestroableItems.Count; j++) {
						var hitAndDestroableItem = hitAndDestroableItems[j];
						hitAndDestroableItem.PreventComponent(CId.HitStopping);
						hitAndDestroableItem.PreventComponent(CId.DestroyStopping);
					}
					activateCount = true;
				}
			}
			return activateCount;
		}
	}
}
