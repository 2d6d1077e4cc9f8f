
namespace TorreDor
{
    public interface IMP_RecipeWeightDic : IUpdateable
    {
    }
}
