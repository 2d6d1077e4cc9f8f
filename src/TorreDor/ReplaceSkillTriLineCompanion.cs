/*
 * Replaces the chosen cell's item with a new item initialised from the "Z" key at the companion's
 * start position, then animates it flying to that cell with the first delay.
 */
using Entitas;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
	public class ReplaceSkillTriLineCompanion : SkillPlaceSpecialCompanion
	{
		protected override void AddSpecial(int index)
		{
			Entity newEntity = board.GetItemAt(LayerId.Items, index);
			InitSpecial(newEntity, index);
		}

		protected override void InitSpecial(Entity item, int index)
		{
			skillType = CompanionTypeId.S_ReplaceTriLine;
			Entity newEntity = RemoveItem(index);
			//生成三线箭
			initItem.Dispatch(newEntity, "Z", GetMoveStartIndex(), new InitItemOptionsVO { initFromLevelData = false });
			item.AddComponent(CId.Companion_Skill_Add);
			AddMoveAnimation(newEntity, index, GetMoveDelay(0));

		}
	}
}
