/*
 * Read-only contract for one ad configuration: its ad id, times, interval, open flag, reward id
 * and mid string.
 */
namespace TorreDor
{
    public interface IAdConfig : IUpdateable
    {
        int adID { get; }
        int times { get; }
        int interval { get; }
        bool isOpen { get; }
        int rewardID { get;}
        string mid { get; }
    }
}
