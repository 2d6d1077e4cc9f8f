using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface ILevelSelectorView : IMediatableView
    {
    }
}
