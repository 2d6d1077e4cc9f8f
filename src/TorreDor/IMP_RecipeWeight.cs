
namespace TorreDor
{
    public interface IMP_RecipeWeight : IUpdateable
    {
    }
}
