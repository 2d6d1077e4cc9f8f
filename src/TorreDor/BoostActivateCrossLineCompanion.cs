/*
 * Turns the placed item into a skill cross-line at the chosen cell and activates it.
 */
using UnityEngine;
using Entitas;

namespace TorreDor
{
	public class BoostActivateCrossLineCompanion : BoostPlaceSpecialCompanion
	{
		protected override void InitSpecial(Entity item, int index)
		{
			itemFactory.InitSkillCrossLine(item, index);
			item.AddComponent<Activated>(CId.Activated);
		}
	}
}
