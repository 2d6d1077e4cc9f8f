/*
 * Contract for the local notification service.
 */
namespace TorreDor
{
    public interface INotificationService
    {
    }
}
