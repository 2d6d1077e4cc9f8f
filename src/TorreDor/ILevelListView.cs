using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface ILevelListView : IWireableView, IMediatableView
    {
    }
}
