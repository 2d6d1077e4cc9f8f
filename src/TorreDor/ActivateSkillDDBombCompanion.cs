/*
 * Rebuilds the activated item in place as a DD bomb skill item and marks it Activated; the base
 * AddSpecial then writes it back to its cell.
 */
using Entitas;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
    public class ActivateSkillDDBombCompanion : SkillPlaceSpecialCompanion
    {
        protected override void InitSpecial(Entity item, int index)
        {
            this.skillType = CompanionTypeId.S_ActivateDDBomb;
            this.itemFactory.InitSkillDDBomb(item, index);
            item.AddComponent<Activated>(CId.Activated);
        }
    }
}
