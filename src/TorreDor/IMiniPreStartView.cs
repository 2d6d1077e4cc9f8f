using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMiniPreStartView : IWireableView, IMediatableView
    {
    }
}
