using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IGameContainerView : IMediatableView
    {
    }
}
