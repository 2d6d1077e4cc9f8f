/*
 * Contract for one my page recipe record: its items, weight, prize, animation, avatar, background
 * and description.
 */
using System.Collections.Generic;

namespace TorreDor
{
    public interface IMP_RecipeWeight : IUpdateable
    {
        int recipe_id { get; set; }
        int recipe_weight { get; set; }
        int prize_id { get; set; }
        int aninamtion_id { get; set; }
        int avatar_id { get; set; }
        int bg { get; set; }
        string desc { get; set; }

        List<int> GetItemIDs();
    }
}
