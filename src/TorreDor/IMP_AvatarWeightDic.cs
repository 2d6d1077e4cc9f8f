
namespace TorreDor
{
    public interface IMP_AvatarWeightDic : IUpdateable
    {
    }
}
