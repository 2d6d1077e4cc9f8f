
namespace TorreDor
{
    public interface ILoginActivityConfigList : IUpdateable
    {
    }
}
