/*
 * Replaces the chosen cell and further cells with countdown stone bombs flown in from the
 * companion's start position. Unlike the sibling replacers, this one always includes the chosen
 * cell and passes the skill's param_1 to AddFlyIndices as the count. param_3 and param_2 go to the
 * factory unchanged. Each target is removed, re-initialised, tagged Companion_Skill_Add and
 * animated with a delay set by its order.
 */
using Entitas;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{

	public class ReplaceCountDownStoneBombCompanion : SkillPlaceSpecialCompanion
	{
		protected override void AddSpecial(int index)
		{
			InitSpecial(null, index);//初始化新增强物体，数据为saveData
			skillType = CompanionTypeId.S_ReplaceCountDonwStoneBomb;
		}

		protected override void InitSpecial(Entity item, int index)
		{
			ISkill skill = skillDic.getSkillByID(companion.skillID);
			int count = skill.param_1;
			string moveString = skill.param_3;
			int moveSum = skill.param_2;
			IEnumerable<Entity> normalGem = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);
			List<int> normalIndices = new List<int>();
			GetNormalGems(normalGem, normalIndices);
			List<int> flyIndices = new List<int>();
			flyIndices.Add(index);
			AddFlyIndices(normalIndices, flyIndices, count);
			int currentIndex = 0;
			for (int i = 0; i < flyIndices.Count; i++)
			{
				currentIndex = flyIndices[i];
				Entity newEntity = null;
				newEntity = RemoveItem(currentIndex);
				itemFactory.InitCountDownStoneBomb(newEntity, GetMoveStartIndex(), moveString, moveSum);
				newEntity.AddComponent(CId.Companion_Skill_Add);
				//移动动画
				AddMoveAnimation(newEntity, currentIndex, GetMoveDelay(i));
			}
		}

		protected override void EnterHandleItemsPhase()
		{
			phases.Enter(PhaseType.RenderBoostAnimation);
		}
	}
}
