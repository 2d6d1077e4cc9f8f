using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMissionAwardView : IMediatableView
    {
    }
}
