/*
 * Turns the placed item into a skill bomb at the chosen cell and activates it at once.
 */
using UnityEngine;
using Entitas;

namespace TorreDor
{
	public class BoostActivateBombCompanion : BoostPlaceSpecialCompanion
	{
		protected override void InitSpecial(Entity item, int index)
		{
			itemFactory.InitSkillBombOne(item, index);
			item.AddComponent<Activated>(CId.Activated);
		}
	}
}
