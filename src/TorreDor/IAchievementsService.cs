/*
 * Contract for unlocking an achievement by string id, plus a readable and writable amountAdSpins
 * count.
 */
namespace TorreDor
{
    public interface IAchievementsService
    {
        void Unlock(string id);
        int amountAdSpins { get; set; }
    }
}
