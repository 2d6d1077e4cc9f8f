/*
 * Allows placement on any cell where some entity has Hitpoints. The replaced item is counted
 * toward the objectives before it becomes a small black hole, so its original type and colour are
 * what get counted; it is then activated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
	public class BoostActivateForceBombCompanion : BoostPlaceSpecialCompanion
	{
		protected override bool CanPlaceSpecial (int index)
		{
			IList<Entity> items = board.GetItemsAt(index);
			bool hasHitpoints = false;
			foreach(Entity item in items)
			{
				hasHitpoints |= item.HasComponent(CId.Hitpoints);
			}
			
			return hasHitpoints;
		}
		
		protected override void InitSpecial (Entity item, int index)
		{
			AddToObjective(item);
			itemFactory.InitSmallBlackHole(item, index);
			item.AddComponent<Activated>(CId.Activated);
		}
	}
}
