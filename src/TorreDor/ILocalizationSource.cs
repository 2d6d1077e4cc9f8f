
namespace TorreDor
{
    public interface ILocalizationSource
    {
    }
}
