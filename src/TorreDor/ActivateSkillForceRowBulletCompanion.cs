/*
 * Accepts only cells holding an entity with hitpoints, then turns every item in the chosen cell's
 * row into an activated horizontal bullet. Each item gets the horizontal bullet prefab and loses
 * its BulletShooting component. It also gains an Exploding component with radius 0 and amount 1
 * that destroys all layers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Entitas;
using Alsanor.Utils;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class ActivateSkillForceRowBulletCompanion : SkillPlaceSpecialCompanion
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

		protected override void InitSpecial (Entity _item, int index)
		{
			this.skillType = CompanionTypeId.S_ActivateForceRowBullet;

			var entitys = this.board.FindItemsAtSameRow (index);
			for (int i = 0; i < entitys.Count; i++) {
				Entity item = entitys[i];
				// Each item is built at its own board position, not at the chosen index.
				int itemIndex = item.GetComponent<BoardPosition> (CId.BoardPosition).index;
				itemFactory.InitBullet(item, itemIndex);
				item.GetComponent<ViewComponent>(CId.ViewComponent).prefabId = "Prefabs/Game/Items/BulletPrefab_Horizontal";
				item.AddComponent<Activated>(CId.Activated);
				item.RemoveComponent(CId.BulletShooting);
				var explode = item.AddComponent<Exploding>(CId.Exploding);
				explode.radius = 0;
				explode.amount = 1;
				explode.destroyAllLayers = true;
			}
		}
	}
}
