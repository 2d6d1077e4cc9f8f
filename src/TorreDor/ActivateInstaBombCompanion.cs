/*
 * Turns the item at the index into a bomb tagged with Companion_Skill_Add and Activated, and sets
 * the skill type to InstaBomb.
 */
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class ActivateInstaBombCompanion : ActivatePlaceSpecialCompanion
	{
		protected override void InitSpecial(Entity item, int index)
		{
			skillType = CompanionTypeId.InstaBomb;
			itemFactory.InitBomb(item, index);
			item.AddComponent(CId.Companion_Skill_Add);
			item.AddComponent<Activated>(CId.Activated);
		}
	}
}
