using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMypageRecipeView : IWireableView, IMediatableView
    {
    }
}
