using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface INetScoutView : IMediatableView
    {
    }
}
