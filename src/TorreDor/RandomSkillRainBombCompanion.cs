/*
 * Turns randomly chosen colored gems into rainbow specials. InitSpecial rolls the count from the
 * skill's weight table, picks that many gem positions, removes each gem and rebuilds it as a
 * rainbow flying in from the companion's move start. AddSpecial calls it with no placed item, and
 * the boost-animation phase follows.
 */
using System;
using System.Collections.Generic;
using Entitas;
using Alsanor.Utils;
using UnityEngine;
using Alsanor.Foundation;

namespace TorreDor
{
	public class RandomSkillRainBombCompanion : SkillPlaceSpecialCompanion
	{
		protected override void AddSpecial(int index)
		{
			InitSpecial(null, index);
			skillType = CompanionTypeId.S_Christmas_RainBomb;
		}

		protected override void InitSpecial(Entity item, int index)
		{
			var skill = skillDic.getSkillByID(companion.skillID);
			int param1 = skill.param_1;
			int param2 = skill.param_2;
			string[] param3 = skill.param_3.Split(',');
			// The roll works as a weighted table: each comma-separated param_3 entry is a
			// percentage bucket for param_1 + i rainbows. With "60,40" and a roll of 75: 75 > 60
			// leaves 15, and 15 <= 40, so count = param_1 + 1. If the buckets sum below the roll,
			// count stays 0.
			int score = UnityEngine.Random.Range(1, 101);
			int count = 0;
			for (int i = 0; i < param3.Length; i++)
            {
                int limit = param3[i].ToInt(0, true);
                if (score <= limit)
                {
                    count = param1 + i;
                    break;
                }
                else
                {
					score -= param3[i].ToInt(0, true);
				}
			}
			IEnumerable<Entity> normals = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);
			List<int> validIndices = new List<int>();
			GetNormalGems(normals, validIndices);
			List<int> finalIndices = new List<int>();
			AddFlyIndices(validIndices, finalIndices, count);
			skillType = CompanionTypeId.S_Christmas_RainBomb;
			int targetIndex = 0;
			// finalIndices must supply count positions. GetMoveDelay(i) staggers the arrivals so
			// each rainbow lands after the previous one.
			for (int i = 0; i < count; i++)
			{
				targetIndex = finalIndices[i];
				Entity targetItem = board.GetItemAt(LayerId.Items, targetIndex);
				targetItem = RemoveItem(targetIndex);
				itemFactory.InitRainbow(targetItem, GetMoveStartIndex());
				targetItem.AddComponent(CId.Companion_Skill_Add);
				AddMoveAnimation(targetItem, targetIndex, GetMoveDelay(i));
			}
		}

		protected override void EnterHandleItemsPhase()
		{
			phases.Enter(PhaseType.RenderBoostAnimation);
		}
	}
}
