/*
 * Makes the item at the chosen cell a bullet through the factory and marks it Activated.
 */
using UnityEngine;
using Entitas;

namespace TorreDor
{
	public class ActivateSkillLineCompanion : SkillPlaceSpecialCompanion
	{
		protected override void InitSpecial (Entity item, int index)
		{
			skillType = CompanionTypeId.S_ActivateLine;
			itemFactory.InitBullet(item, index);
			item.AddComponent<Activated>(CId.Activated);
		}
	}
}
