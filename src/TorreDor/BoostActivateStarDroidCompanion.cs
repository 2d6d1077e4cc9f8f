/*
 * Places a bullet-star special on the activated cell and gives it the Activated component straight
 * away.
 */
using Entitas;
namespace TorreDor {
    public class BoostActivateStarDroidCompanion : BoostPlaceSpecialCompanion
    {
        protected override void InitSpecial(Entity item, int index)
        {
            itemFactory.InitBulletStar(item, index);
            item.AddComponent<Activated>(CId.Activated);
        }
    }
}
