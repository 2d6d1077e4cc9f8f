/*
 * Replaces the activated item with a special built through InitItemSignal and flies it in from the
 * fixed start cell with a delay of 0.3.
 */
using Entitas;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
    public class ReplaceSkillCrossLineCompanion : SkillPlaceSpecialCompanion
    {
        /// <summary>
        /// Skips the base SetItemAt write-back; the skill type is set inside InitSpecial.
        /// </summary>
        protected override void AddSpecial(int index)
        {
            Entity item = board.GetItemAt(LayerId.Items, index);
            this.InitSpecial(item, index);
        }

        protected override void InitSpecial(Entity item, int index)
        {
            this.skillType = CompanionTypeId.S_ReplaceCrossLine;
            Entity it = RemoveItem(index);

            this.initItem.Dispatch(it, ">", this.GetMoveStartIndex(), new InitItemOptionsVO() { initFromLevelData = false });
            item.AddComponent(CId.Companion_Skill_Add);
            this.AddMoveAnimation(it, index, this.GetMoveDelay(0));
        }
    }
}
