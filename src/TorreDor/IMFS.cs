
namespace TorreDor
{
    public interface IMFS
    {
    }
}
