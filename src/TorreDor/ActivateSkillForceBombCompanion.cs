/*
 * Accepts only cells holding some entity with hitpoints, then turns the item there into a small
 * black hole. Before the factory call, the item is credited to the objectives: its type by its
 * hitpoint amount and its colour by one. Key and lock handling also runs before the call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Entitas;
using Alsanor.Utils;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class ActivateSkillForceBombCompanion : SkillPlaceSpecialCompanion
	{
		protected override bool CanPlaceSpecial (int index)
		{
			IList<Entity> items = this.board.GetItemsAt (index);

			bool hasHitPoint = false;

			foreach (Entity item in items)
			{
				// One entity with hitpoints anywhere in the cell's list is enough to accept the
				// cell.
				hasHitPoint |= item.HasComponent(CId.Hitpoints);
			}

			return hasHitPoint;
		}

		private void AddToObjective(Entity item)
		{
            var typeComp = item.GetComponent<ItemType>(CId.ItemType);
		    var pointsComp = item.GetComponent<Hitpoints>(CId.Hitpoints);
		    if (typeComp != null && pointsComp != null) {
				// For example, an item of some type with 3 hitpoints adds 3 to that type; an item
				// lacking either component adds no type credit.
				this.objectives.AddType (typeComp.id, pointsComp.amount);
			}

			if (item.HasComponent (CId.ItemColor)) {
				var colorComp = item.GetComponent<ItemColor> (CId.ItemColor);
				this.objectives.AddColor (colorComp.id, 1);
			}
		}

		protected override void InitSpecial (Entity item, int index)
		{
			this.skillType = CompanionTypeId.S_ActivateForceBomb;

			this.AddToObjective (item);
			this.CheckKeyLock (item);

			this.itemFactory.InitSmallBlackHole(item, index);
			item.AddComponent<Activated>(CId.Activated);
		}
	}
}
