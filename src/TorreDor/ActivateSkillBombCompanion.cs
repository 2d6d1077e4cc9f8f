/*
 * Turns the item passed in by the base skill-placement flow into a single skill bomb and marks it
 * activated.
 */
using Entitas;
using Alsanor.Utils;
using Alsanor.Foundation;

namespace TorreDor
{
    public class ActivateSkillBombCompanion : SkillPlaceSpecialCompanion
    {
        protected override void InitSpecial(Entity item, int index)
        {
            this.skillType = CompanionTypeId.S_ActivateBomb;
            itemFactory.InitSkillBombOne(item, index);
            item.AddComponent<Activated>(CId.Activated);
        }
    }
}
