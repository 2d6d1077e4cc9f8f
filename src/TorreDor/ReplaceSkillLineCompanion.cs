/*
 * Replaces the item at the chosen cell with an item created from the id "s" at the move start. The
 * new item is then animated back to that cell.
 */
using Entitas;

namespace TorreDor {
    public class ReplaceSkillLineCompanion : SkillPlaceSpecialCompanion {
        protected override void AddSpecial(int index) {
            var item = board.GetItemAt(LayerId.Items, index);
            InitSpecial(item, index);
        }

        protected override void InitSpecial(Entity item, int index) {
            skillType = CompanionTypeId.S_ReplaceLine;
            Entity _item = RemoveItem(index);
            initItem.Dispatch(_item, "s", GetMoveStartIndex(),
                new InitItemOptionsVO() { initFromLevelData = false });
            item.AddComponent(CId.Companion_Skill_Add);
            AddMoveAnimation(_item, index, GetMoveDelay(0));
        }
    }
}
