/*
 * Contract for the my page item weights, looked up by id.
 */
namespace TorreDor
{
    public interface IMP_ItemWeightDic : IUpdateable
    {
        IMP_ItemWeight GetItemWeight(int id);
    }
}
