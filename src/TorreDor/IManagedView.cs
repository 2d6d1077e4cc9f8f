
namespace TorreDor
{
    public interface IManagedView : IOrientatedView
    {
    }
}
