/*
 * Accepts only cells holding an entity with hitpoints. The item there is credited to the
 * objectives and passed through key and lock handling, then rebuilt as a black hole. Each
 * neighbour cell not shielded by a destroy-stopping cover or top item is then scanned from its
 * last entity to its first. Every hitpoint entity found gets a SpiralIn event aimed at the black
 * hole's screen position. The scan skips spawn items and stops at any entity that stops destroying
 * lower layers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Entitas;
using Alsanor.Utils;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class ActivateSkillSuperForceBombCompanion : SkillPlaceSpecialCompanion
	{
		protected override bool CanPlaceSpecial (int index)
		{
			IList<Entity> items = this.board.GetItemsAt (index);

			bool hasHitPoint = false;

			foreach (Entity item in items)
			{
				hasHitPoint |= item.HasComponent(CId.Hitpoints);
			}

			return hasHitPoint;
		}

		private void AddToObjective(Entity item)
		{
			var typeComp = item.GetComponent<ItemType>(CId.ItemType);
			var pointsComp = item.GetComponent<Hitpoints>(CId.Hitpoints);
			if (typeComp != null && pointsComp != null) {
				this.objectives.AddType (typeComp.id, pointsComp.amount);
			}

			if (item.HasComponent (CId.ItemColor)) {
				var colorComp = item.GetComponent<ItemColor> (CId.ItemColor);
				this.objectives.AddColor (colorComp.id, 1);
			}
		}

		protected override void InitSpecial (Entity item, int index)
		{
			this.skillType = CompanionTypeId.S_ActivateSuperBlackHole;

			this.AddToObjective (item);
			this.CheckKeyLock (item);

			this.itemFactory.InitBlackHole(item, index);
			item.AddComponent<Activated>(CId.Activated);
			IList<int> neighborIndices = this.board.GetNeighborIndices(index);
			float delay = 0;
			for (int i = 0, count = neighborIndices.Count; i < count; ++i) {
				int neighborIndex = neighborIndices[i];
				Entity cover = this.board.GetItemAt(LayerId.Covers, neighborIndex);
				// A destroy-stopping cover shields the whole neighbour cell.
				if (cover.HasComponent(CId.DestroyStopping))
					continue;
				Entity topItem = this.board.GetItemAt (LayerId.Items, neighborIndex);
				// A destroy-stopping top item still lets the cell through when its type is Empty.
				if (!topItem.HasComponent(CId.DestroyStopping) || topItem.GetComponent<ItemType>(CId.ItemType).id == ItemTypeId.Empty) {
					IList<Entity> currentEntities = this.board.GetItemsAt(neighborIndex);
					// Walking from the end of the list lets a lower-layer stopper end the scan
					// before the entities after it in order are reached.
					for (int j = currentEntities.Count - 1; j >= 0; --j) {
						Entity entityOnBoard = currentEntities [j];
						// Spawn items are skipped and never receive the spiral event.
						if (entityOnBoard.HasComponent (CId.SpawnItem)) {
							continue;
						} else if (entityOnBoard.HasComponent (CId.DestroyStoppingLowerLayer)) {
							break;
						} else if (entityOnBoard.HasComponent (CId.Empty)) {
							entityOnBoard.PreventComponent (CId.DestroyStopping);
						}
						if (entityOnBoard.HasComponent (CId.Hitpoints)) {
							this.AttachSpiralInEvent (entityOnBoard, index, delay);
						}
					}
					const float Xi = 0f;
					delay += Xi;
				}
			}

		}

		private void AttachSpiralInEvent(Entity item, int index, float delay)
		{
			// The event carries the black hole's screen position as its target.
			ItemEvents events = item.EnsureComponent<ItemEvents>(CId.ItemEvents);
			var e = new ItemEvents.Event ();
			e.id = ItemEventId.SpiralIn;
			e.options = new Dictionary<string, object> () {
				{ "targetPosition", board.GetScreenPos(index) }
			};
			e.AddBaseDelay (item);
			e.delay += delay;
			events.events.Add (e);
			// Raises the item's base event delay by the offset plus one second; with the offset of
			// 0 passed here, that adds 1 s.
			item.EnsureComponent<Delay>( CId.ItemEventsBaseDelay).delay += delay + 1f;
		}
	}
}
