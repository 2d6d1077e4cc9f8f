/*
 * The first boost button's view; BoostButtonMediator drives it as an IBoostButtonView.
 */
namespace TorreDor
{
    public interface IBoostButtonView1 : IBoostButtonView
    {
    }
}
