using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMiniResultView : IWireableView, IMediatableView
    {
    }
}
