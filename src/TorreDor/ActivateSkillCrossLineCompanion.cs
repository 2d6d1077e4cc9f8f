/*
 * Rebuilds the activated item in place as a cross-line skill item and marks it Activated; the base
 * AddSpecial then writes it back to its cell.
 */
using Entitas;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
    public class ActivateSkillCrossLineCompanion : SkillPlaceSpecialCompanion
    {
        protected override void InitSpecial(Entity item, int index)
        {
            this.skillType = CompanionTypeId.S_ActivateCrossLine;
            this.itemFactory.InitSkillCrossLine(item, index);
            item.AddComponent<Activated>(CId.Activated);
        }
    }
}
