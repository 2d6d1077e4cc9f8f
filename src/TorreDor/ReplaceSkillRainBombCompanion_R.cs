/*
 * Places "r" items on cells picked by FindRandomItemWithComponent rather than on the tapped cell.
 * Each key of the returned dictionary is used as a cell index. The item at that index is
 * re-created from "r" at the move start, tagged Companion_Skill_Add, and flown back.
 */
using Entitas;

namespace TorreDor {
    public class ReplaceSkillRainBombCompanion_R : SkillPlaceSpecialCompanion {
        protected override void AddSpecial(int index) {
            InitSpecial(null, 0);
            skillType = CompanionTypeId.S_ReplaceRainBomb_R;
        }

        protected override void InitSpecial(Entity item_, int index_) {
            var keys = board.FindRandomItemWithComponent(LayerId.Items, 1);
            foreach (var key in keys.Keys) {
                Entity _item = RemoveItem(key);
                initItem.Dispatch(_item, "r", GetMoveStartIndex(),
                    new InitItemOptionsVO() { initFromLevelData = false });
                _item.AddComponent(CId.Companion_Skill_Add);
                // Every placement uses GetMoveDelay(0), so all the new items fly in together.
                AddMoveAnimation(_item, key, GetMoveDelay(0));
            }
        }
    }
}
