/*
 * Turns the placed item into an activated black hole, then queues a spiral-in event toward it for
 * every item with hit points on each neighboring cell. Neighbors under a cover that stops
 * destruction are skipped. Within a cell's stack, scanning stops at an item that stops destruction
 * of lower layers.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor {
	public class ActivateBombClassicCompanion : ActivatePlaceSpecialCompanion {

        protected override void InitSpecial(Entity item, int index) {
			skillType = CompanionTypeId.BombClassic;
			itemFactory.InitBlackHole(item, index);
			item.AddComponent<Activated>(CId.Activated);
			
			var neighbors = board.GetNeighborIndices(index);
			var _pauseTime = 0f;

            Entity coverItem;
            IList<Entity> items;
            Entity neighborItem;
			for (var i = 0; i < neighbors.Count; i++) {
				var neighborIndex = neighbors[i];
				coverItem = board.GetItemAt(LayerId.Covers, neighborIndex);

				if (coverItem.HasComponent(CId.DestroyStopping))
					continue;

				items = board.GetItemsAt(neighborIndex);
				// Walks the stack from the last index down, so the break on a
				// DestroyStoppingLowerLayer item leaves every item after it in the scan untouched.
				for (var j = items.Count - 1; j >= 0; j--) {
					neighborItem = items[j];
					// Spawn items are passed over but do not end the scan.
					if (neighborItem.HasComponent(CId.SpawnItem)) continue;
					if (neighborItem.HasComponent(CId.DestroyStoppingLowerLayer)) break;

					if (neighborItem.HasComponent(CId.Empty))
					{
						neighborItem.PreventComponent(CId.DestroyStopping);
					}
					if (!neighborItem.HasComponent(CId.Hitpoints))
					{
						continue;
					}

					AttachSpiralInEvent(neighborItem, index, _pauseTime);
				}
				_pauseTime += 0f;
			}
		}

		private void AddToObjective (Entity item) {
			var type = item.GetComponent<ItemType>(CId.ItemType);
			objectives.AddType(type.id, 1);
			if (item.HasComponent(CId.ItemColor)) {
				var color = item.GetComponent<ItemColor>(CId.ItemColor);
				objectives.AddColor(color.id, 1);
			}
		}

		private void AttachSpiralInEvent (Entity item, int index, float delay) {
			var itemEvents = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			var itemEvent = new ItemEvents.Event {
				id = ItemEventId.SpiralIn,
				options = new Dictionary<string, object> {
					{"targetPosition", board.GetScreenPos(index)}
				}
			};
			itemEvent.AddBaseDelay(item);
			itemEvent.delay += delay;
			itemEvents.events.Add(itemEvent);
			// Grows the item's ItemEventsBaseDelay by delay + 1. With delay 0, as here, each
			// spiral-in adds 1.
			item.EnsureComponent<Delay>(CId.ItemEventsBaseDelay).delay += delay + 1f;
		}
	}

}
