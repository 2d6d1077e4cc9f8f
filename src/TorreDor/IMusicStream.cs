
namespace TorreDor
{
    public interface IMusicStream
    {
    }
}
