
namespace TorreDor
{
    public interface IUserDataService
    {
    }
}
