/*
 * Replaces board cells with countdown add-move items that fly in from the companion's start
 * position. InitSpecial reads the skill: param_3 is a comma-separated list turned into running
 * totals, and param_2 is passed on to the factory. The chosen cell is targeted unless
 * isTargetRandom is set, and AddFlyIndices then extends the list. Each target's entity is removed,
 * re-initialised, tagged Companion_Skill_Add and animated with a delay set by its order.
 */
using System;
using System.Collections.Generic;
using Entitas;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{

	public class ReplaceCountDownAddMoveCompanion : SkillPlaceSpecialCompanion
	{
		protected override void AddSpecial(int index)
		{
			InitSpecial(null, index);//初始化新增强物体，数据为saveData
			skillType = CompanionTypeId.S_ReplaceCountDownAddMove;
		}

		protected override void InitSpecial(Entity item, int index)
		{
			ISkill skill = skillDic.getSkillByID(companion.skillID);
			string moveString = skill.param_3;
			List<int> moves = new List<int>();
			string[] moveArray = moveString.Split(',');
			int tempNum = 0;
			foreach (string str in moveArray)
			{
				// int.Parse throws on any non-numeric part; for example, "2,3,4" yields 2, 5, 9.
				tempNum += int.Parse(str);
				moves.Add(tempNum);
			}
			int moveSum = skill.param_2;
			bool isTargetRandom = skill.isTargetRandom > 0;

			IEnumerable<Entity> normalGem = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);

			List<int> normalIndices = new List<int>();

			GetNormalGems(normalGem, normalIndices);

			List<int> flyIndices = new List<int>();
			if (!isTargetRandom)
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
				itemFactory.InitCountDownAddMove(newEntity, GetMoveStartIndex(), moves, moveSum);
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
