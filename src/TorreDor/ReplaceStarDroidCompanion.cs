/*
 * Replaces the chosen cell's item with a new item initialised from the "S" key at the companion's
 * start position and animates it to the cell. AddSpecial sets skillType last, so
 * S_ReplaceStarDroid is the final value.
 */
using Entitas;

namespace TorreDor 
{

	public class ReplaceStarDroidCompanion : SkillPlaceSpecialCompanion
	{
		protected override void AddSpecial(int index)
		{
            Entity newEntity = board.GetItemAt(LayerId.Items, index);
            InitSpecial(newEntity, index);
            skillType = CompanionTypeId.S_ReplaceStarDroid;
		}

		 protected override void InitSpecial(Entity item_, int index)
        {
            skillType = CompanionTypeId.StarDroid;
			Entity newEntity = RemoveItem(index);
           initItem.Dispatch(newEntity, "S", GetMoveStartIndex(), new InitItemOptionsVO { initFromLevelData = false });
            newEntity.AddComponent(CId.Companion_Skill_Add);
			AddMoveAnimation(newEntity, index, GetMoveDelay(0));
        }
	}
}
