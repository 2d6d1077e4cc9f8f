
namespace TorreDor
{
    public interface INotificationService
    {
    }
}
