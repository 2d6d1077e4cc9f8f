
namespace TorreDor
{
    public interface IMP_bgDic : IUpdateable
    {
    }
}
