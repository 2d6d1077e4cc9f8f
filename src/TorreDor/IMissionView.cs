using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMissionView : IWireableView, IMediatableView
    {
    }
}
