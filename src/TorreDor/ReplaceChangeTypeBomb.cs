/*
 * Companion skill that turns board items into change-type bombs: it reads the bomb count, color
 * and bomb ID from the skill data, gathers normal gems as targets, replaces each target's item
 * with a bomb spawned at the move start index, animates it flying in, then enters the boost
 * animation phase.
 */
using Entitas;
using System.Collections.Generic;
using Alsanor.Utils;

namespace TorreDor {
	public class ReplaceChangeTypeBomb : SkillPlaceSpecialCompanion {
		[Inject]
		public IColors colors {
			get;
			set;
		}

		override protected void AddSpecial(int index)
		{
			InitSpecial(null, index);
			skillType = CompanionTypeId.S_ReplaceChangeTypeBomb;
		}

		override protected void InitSpecial(Entity item, int index)
		{
			ISkill data = skillDic.getSkillByID(companion.skillID);
			int nums = data.param_1;
			int param_2 = data.param_2;
			string changeTypeBombID = data.param_3;
			bool isTargetRandom = data.isTargetRandom > 0;
			var items = board.FindItemsWithComponent(LayerId.Items, CId.ItemColor);
			List<int> normalGemPos = new List<int>();
			GetNormalGems(items, normalGemPos);
			List<int> allIndices = new List<int>();

			// When targets are not random, the given index comes first, before the indices
			// AddFlyIndices picks from the normal gems.
			if (!isTargetRandom)
			{
				allIndices.Add(index);
			}
			AddFlyIndices(normalGemPos, allIndices, nums);
			// param_2 is turned into a ColorId by parsing its number as text.
			ColorId changeColor = EnumUtils.ParseEnum<ColorId>(param_2.ToString());
			int toIndex = 0;
			for (int j = 0; j < allIndices.Count; j++)
			{
				toIndex = allIndices[j];
				Entity itemTemp = board.GetItemAt(LayerId.Items, toIndex);
				itemTemp = RemoveItem(toIndex);
				itemFactory.InitSpawnChangeTypeBomb(itemTemp, GetMoveStartIndex(), changeTypeBombID, changeColor);
				// The delay depends on the target's position j in the list.
				AddMoveAnimation(itemTemp, toIndex, GetMoveDelay(j));
			}
		}
	
		override protected void EnterHandleItemsPhase()
		{
			phases.Enter(PhaseType.RenderBoostAnimation);
		}
	}
}
