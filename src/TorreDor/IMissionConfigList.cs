
namespace TorreDor
{
    public interface IMissionConfigList : IUpdateable
    {
    }
}
