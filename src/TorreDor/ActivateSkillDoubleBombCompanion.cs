/*
 * Rebuilds the item at the chosen cell as a skill double bomb through the factory, records the
 * double-bomb companion type and adds an Activated component to the item.
 */
using UnityEngine;
using Entitas;
using Alsanor.Utils;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class ActivateSkillDoubleBombCompanion : SkillPlaceSpecialCompanion
	{
		protected override void InitSpecial (Entity item_entity, int item_index)
		{
			this.skillType = CompanionTypeId.S_ActovateDoubleBomb;
			this.itemFactory.InitSkillDoubleBomb(item_entity, item_index);
			item_entity.AddComponent<Activated>(CId.Activated);
		}
	}
}
