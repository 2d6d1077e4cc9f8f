/*
 * Rebuilds the activated item in place as a climber with a random color from
 * round.GetRandomColor(false) and tags it HelpClimber; the base AddSpecial then writes it back.
 */
using Entitas;
using UnityEngine;
using Alsanor.Utils;

namespace TorreDor
{
    public class ReplaceSkillClimberCompanion : SkillPlaceSpecialCompanion
    {
        protected override void InitSpecial(Entity item, int index)
        {
            this.skillType = CompanionTypeId.S_ReplaceCliber;
            var color = this.round.GetRandomColor(false);
            this.itemFactory.InitClimber(item, index,color);
            item.EnsureComponent(CId.HelpClimber);
        }
    }
}
