/*
 * Turns the item at the given index into a bullet bomb, marks it activated and sets this
 * companion's skill type to ColumnBurster.
 */
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class ActivateColumnBursterCompanion : SkillPlaceSpecialCompanion
	{
		protected override void InitSpecial(Entity item, int index)
		{
			skillType = CompanionTypeId.ColumnBurster;
			itemFactory.InitBulletBomb(item, index);
			item.AddComponent<Activated>(CId.Activated);
		}
	}
}
