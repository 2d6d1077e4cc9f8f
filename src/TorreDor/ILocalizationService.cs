
namespace TorreDor
{
    public interface ILocalizationService
    {
    }
}
