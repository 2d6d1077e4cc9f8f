/*
 * The second boost button's view; BoostButtonMediator drives it as an IBoostButtonView.
 */
namespace TorreDor
{
    public interface IBoostButtonView2 : IBoostButtonView
    {
    }
}
