/*
 * Turns the placed item into a skill double bomb at the chosen cell and activates it.
 */
using UnityEngine;
using Entitas;

namespace TorreDor
{
	public class BoostActivateDoubleBombCompanion : BoostPlaceSpecialCompanion
	{
		protected override void InitSpecial(Entity item, int index)
		{
			itemFactory.InitSkillDoubleBomb(item, index);
			item.AddComponent<Activated>(CId.Activated);
		}
	}
}
