
namespace TorreDor
{
    public interface IBoostButtonView2 : IBoostButtonView
    {
    }
}
