
namespace TorreDor
{
    public interface IBoostButtonView1 : IBoostButtonView
    {
    }
}
