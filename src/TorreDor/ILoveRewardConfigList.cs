
namespace TorreDor
{
    public interface ILoveRewardConfigList : IUpdateable
    {
    }
}
