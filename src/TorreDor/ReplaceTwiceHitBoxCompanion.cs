/*
 * Replaces board cells with items built by InitTwiceHitBox, flown in from the companion's start
 * position. The skill's param_2 is used as hit points and its param_3 string is handed to the
 * factory. The chosen cell is a target only when isTargetRandom is off, and AddFlyIndices then
 * extends the list. Each target is removed, re-initialised, tagged Companion_Skill_Add and
 * animated by its order. Rendering continues in the boost animation phase.
 */
using Entitas;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
	public class ReplaceTwiceHitBoxCompanion : SkillPlaceSpecialCompanion
	{
		protected override void AddSpecial(int index)
		{
			InitSpecial(null, index);//初始化新增强物体，数据为saveData
			skillType = CompanionTypeId.S_ReplaceCountDownAddMove;
		}

		protected override void InitSpecial(Entity item, int index)
		{
			ISkill skill = skillDic.getSkillByID(companion.skillID);
			int hitpoint = skill.param_2;
			string moveString = skill.param_3;
			bool isTargetRandom = skill.isTargetRandom > 0;

			IEnumerable<Entity> normalGem = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);

			List<int> normalIndices = new List<int>();

			GetNormalGems(normalGem, normalIndices);

			List<int> flyIndices = new List<int>();
			if(!isTargetRandom)
			{
				flyIndices.Add(index);
			}
			AddFlyIndices(normalIndices, flyIndices, 1);
			int currentIndex = 0;

			for (int i = 0; i < flyIndices.Count; i++)
			{
				currentIndex = flyIndices[i];
				Entity newEntity = null;
				newEntity = RemoveItem(currentIndex);
				itemFactory.InitTwiceHitBox(newEntity, GetMoveStartIndex(), hitpoint, moveString);
				newEntity.AddComponent(CId.Companion_Skill_Add);
				AddMoveAnimation(newEntity, currentIndex, GetMoveDelay(i));
			}
		}

		protected override void EnterHandleItemsPhase()
		{
			phases.Enter(PhaseType.RenderBoostAnimation);
		}
	}
}
