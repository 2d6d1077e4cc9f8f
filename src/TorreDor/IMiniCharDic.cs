
namespace TorreDor
{
    public interface IMiniCharDic : IUpdateable
    {
    }
}
