using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMypageShareView : IWireableView, IMediatableView
    {
    }
}
