
namespace TorreDor
{
    public interface ILifeCycleService
    {
    }
}
