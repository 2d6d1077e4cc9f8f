
namespace TorreDor
{
    public interface ILocalMailDic : IUpdateable
    {
    }
}
