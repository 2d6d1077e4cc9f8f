/*
 * Allows placement on any cell where some entity has Hitpoints. The placed item is ignored; every
 * item in the same row becomes an activated horizontal bullet instead. Each loses BulletShooting
 * and explodes with radius 0 and amount 1, destroying all layers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Entitas;

namespace TorreDor
{
	public class BoostActivateForceRowBulletCompanion : BoostPlaceSpecialCompanion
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
		
		protected override void InitSpecial (Entity _item, int index)
		{
			List<Entity> items = board.FindItemsAtSameRow(index);
			for(int i = 0; i < items.Count; i++)
			{
				Entity item = items[i];
				// Each item in the row must have a BoardPosition.
				int itemIndex = item.GetComponent<BoardPosition>(CId.BoardPosition).index;
				
				itemFactory.InitBullet(item, itemIndex);
				
				item.GetComponent<ViewComponent>(CId.ViewComponent).prefabId = "Prefabs/Game/Items/BulletPrefab_Horizontal";
				item.AddComponent<Activated>(CId.Activated);
				
				item.RemoveComponent(CId.BulletShooting);
				Exploding ex = item.AddComponent<Exploding>(CId.Exploding);
				ex.radius = 0;		
				ex.amount = 1;
				ex.destroyAllLayers = true;
			}
		}
	}
}
