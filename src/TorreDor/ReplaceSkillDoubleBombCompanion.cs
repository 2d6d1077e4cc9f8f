/*
 * Replaces the item at the chosen cell. The entity taken out by RemoveItem is rebuilt through the
 * init-item signal from the move-start index, not from level data. It is then given an exploding
 * amount of 2, tagged as companion-added and animated moving to the cell.
 */
using UnityEngine;
using Alsanor.Utils;
using Entitas;
using strange.extensions.command.impl;

namespace TorreDor
{
	public class ReplaceSkillDoubleBombCompanion : SkillPlaceSpecialCompanion
	{
		protected override void AddSpecial (int index)
		{
			Entity item = board.GetItemAt(LayerId.Items, index);
			InitSpecial(item, index);
		}

		protected override void InitSpecial (Entity item, int index)
		{
			this.skillType = CompanionTypeId.S_ReplaceDoubleBomb;
			Entity cachedCArrot = RemoveItem (index);
			this.initItem.Dispatch(cachedCArrot, "/", GetMoveStartIndex(), new InitItemOptionsVO() { initFromLevelData = false });
			// Needs the init signal to have added an Exploding component; its amount is then
			// overridden to 2.
			cachedCArrot.GetComponent<Exploding>(CId.Exploding).amount = 2;
			cachedCArrot.AddComponent (CId.Companion_Skill_Add);
			AddMoveAnimation(cachedCArrot, index, GetMoveDelay(0));
		}
	}
}
