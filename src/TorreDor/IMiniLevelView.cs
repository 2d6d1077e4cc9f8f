using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMiniLevelView : IWireableView, IMediatableView
    {
    }
}
