
namespace TorreDor
{
    public interface ILoveRewardConfig : IUpdateable
    {
    }
}
