
namespace TorreDor
{
    public interface ILongChallengeConfig : IUpdateable
    {
    }
}
