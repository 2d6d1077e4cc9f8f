
namespace TorreDor
{
    public interface IMainLineRewardConfig : IUpdateable
    {
    }
}
