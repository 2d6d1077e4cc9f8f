/*
 * Replaces board cells with countdown rainbow items flown in from the companion's start position.
 * The skill's param_3 string and param_2 extra steps are passed unchanged to the factory for every
 * target. The chosen cell is a target only when isTargetRandom is off, and AddFlyIndices then
 * extends the list. Each target is removed, re-initialised, tagged Companion_Skill_Add and
 * animated by its order. Rendering continues in the boost animation phase.
 */
using System.Collections.Generic;
using Entitas;

namespace TorreDor 
{

	public class ReplaceCountDownRainbowCompanion : SkillPlaceSpecialCompanion
	{
		protected override void AddSpecial(int index)
		{
			InitSpecial(null, index);//初始化新增强物体，数据为saveData
			skillType = CompanionTypeId.S_ReplaceCountDoneRainbowBomb;
		}

		protected override void InitSpecial(Entity item, int index)
		{
			ISkill skillData = skillDic.getSkillByID(companion.skillID);
			string param2 = skillData.param_3;
			int extra_steps = skillData.param_2;
			bool isTargetRandom = skillData.isTargetRandom > 0;

			IEnumerable<Entity> normalGem = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);

			List<int> normalIndices = new List<int> ();

			GetNormalGems (normalGem, normalIndices);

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
				itemFactory.InitCountDownRainbow(newEntity, GetMoveStartIndex(), param2, extra_steps);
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
