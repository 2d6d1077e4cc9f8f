/*
 * Contract for the service that follows the app's life cycle.
 */
namespace TorreDor
{
    public interface ILifeCycleService
    {
    }
}
