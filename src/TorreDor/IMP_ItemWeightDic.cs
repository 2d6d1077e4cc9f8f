
namespace TorreDor
{
    public interface IMP_ItemWeightDic : IUpdateable
    {
    }
}
