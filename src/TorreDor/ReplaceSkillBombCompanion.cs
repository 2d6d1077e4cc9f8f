/*
 * Replaces the activated item with a special built by InitItemSignal from a fixed item code and
 * flies it from the start cell back to its own cell after 0.3. AddSpecial is overridden, so the
 * base write-back through SetItemAt does not run.
 */
using Entitas;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
    public class ReplaceSkillBombCompanion : SkillPlaceSpecialCompanion
    {
        protected override void AddSpecial(int index)
        {
            Entity item = board.GetItemAt(LayerId.Items, index);
            InitSpecial(item, index);
            this.skillType = CompanionTypeId.S_ReplaceBomb;
        }

        protected override void InitSpecial(Entity item, int index)
        {
            Entity it = RemoveItem(index);
            this.initItem.Dispatch(it, "<", this.GetMoveStartIndex(), new InitItemOptionsVO() { initFromLevelData = false });
            it.AddComponent(CId.Companion_Skill_Add);
            this.AddMoveAnimation(it, index, this.GetMoveDelay(0));
        }
    }
}
