using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMypageRecipeAniView : IWireableView, IMediatableView
    {
    }
}
