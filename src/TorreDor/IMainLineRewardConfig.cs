/*
 * Contract for one main line reward config: the level it belongs to, its reward mail and icon.
 */
namespace TorreDor
{
    public interface IMainLineRewardConfig : IUpdateable
    {
        string mid { get; }
        int levelid { get; }
        string icon { get; }
    }
}
