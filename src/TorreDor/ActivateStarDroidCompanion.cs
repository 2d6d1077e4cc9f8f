/*
 * Places a bullet star at the tapped cell through the inherited flow, marks it Activated and
 * records the StarDroid skill type.
 */
using Entitas;

namespace TorreDor {

    public class ActivateStarDroidCompanion : ActivatePlaceSpecialCompanion
    {
        protected override void InitSpecial(Entity item, int index)
        {   
            skillType = CompanionTypeId.StarDroid;
            itemFactory.InitBulletStar(item, index);
            item.AddComponent<Activated>(CId.Activated);
            
        }
    }
}
