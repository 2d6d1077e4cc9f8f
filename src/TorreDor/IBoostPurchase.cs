/*
 * Data holder for a boost purchase: an x and y pair, the linked ISkill and the BoostType.
 */
namespace TorreDor
{
    public interface IBoostPurchase
    {
        int x { get; set; }
        int y { get; set; }
        ISkill skill { get; set; }
        BoostType type { get; set; }
    }
}
