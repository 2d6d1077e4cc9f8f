
namespace TorreDor
{
    public interface IMiniChar : IUpdateable
    {
    }
}
