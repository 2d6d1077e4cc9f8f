/*
 * Turns the placed item into a bullet at the chosen cell and activates it.
 */
using UnityEngine;
using Entitas;

namespace TorreDor
{
	public class BoostActivateLineCompanion : BoostPlaceSpecialCompanion
	{
		protected override void InitSpecial(Entity item, int index)
		{
			itemFactory.InitBullet(item, index);
			item.AddComponent<Activated>(CId.Activated);
		}
	}
}
