
namespace TorreDor
{
    public interface IMP_Position_ForbiddenDic : IUpdateable
    {
    }
}
