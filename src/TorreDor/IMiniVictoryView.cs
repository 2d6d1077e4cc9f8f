using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMiniVictoryView : IWireableView, IMediatableView
    {
    }
}
