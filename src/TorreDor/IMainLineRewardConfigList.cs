
namespace TorreDor
{
    public interface IMainLineRewardConfigList : IUpdateable
    {
    }
}
