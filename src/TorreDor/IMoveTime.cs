
namespace TorreDor
{
    public interface IMoveTime
    {
    }
}
