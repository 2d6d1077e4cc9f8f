/*
 * Contract for the my page recipes, looked up by id, by avatar and items, or by background.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IMP_RecipeWeightDic : IUpdateable
    {
        IMP_RecipeWeight GetRecipeByID(int id);
        IMP_RecipeWeight GetRecipeByAvatarID(int avatar_id, List<int> items);
        List<IMP_RecipeWeight> GetRecipesOfBG(int bg);
    }
}
