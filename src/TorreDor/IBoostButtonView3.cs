
namespace TorreDor
{
    public interface IBoostButtonView3 : IBoostButtonView
    {
    }
}
