using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMypageView : IWireableView, IMediatableView
    {
    }
}
