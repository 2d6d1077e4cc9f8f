/*
 * Indexes recipe rows three ways after each Update: by recipe_id, by avatar_id and by bg.
 * GetRecipeByAvatarID uses the avatar index. It scans that avatar's recipes in input order and
 * returns the first one whose item ids all appear in the caller's item list.
 */
using System;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class MP_RecipeWeightDic : IMP_RecipeWeightDic, IUpdateable
    {
        /// <summary>
        /// A duplicate recipe_id keeps only the last row here, while both rows remain in the avatar
        /// and bg lists.
        /// </summary>
        Dictionary<int, IMP_RecipeWeight> recipeWeightDic = new Dictionary<int, IMP_RecipeWeight>();
        Dictionary<int, List<IMP_RecipeWeight>> avatarRecipeDic = new Dictionary<int, List<IMP_RecipeWeight>>();
        Dictionary<int, List<IMP_RecipeWeight>> bgRecipeDic = new Dictionary<int, List<IMP_RecipeWeight>>();

        public IMP_RecipeWeight GetRecipeByID(int id)
        {
            return recipeWeightDic[id];
        }

        /// <summary>
        /// The first match wins, so input order decides between overlapping recipes. Returns null
        /// when none match, and throws KeyNotFoundException for an avatar with no recipes.
        /// </summary>
        public IMP_RecipeWeight GetRecipeByAvatarID(int avatar_id, List<int> items)
        {
            List<IMP_RecipeWeight> avatarRecipes = avatarRecipeDic[avatar_id];
            for (int i = 0; i < avatarRecipes.Count; i++)
            {
                IMP_RecipeWeight recipe = avatarRecipes[i];
                if (IsRecipeOK(recipe, items))
                {
                    return recipe;
                }
            }
            return null;
        }

        //背景可以使用的recipe
        public List<IMP_RecipeWeight> GetRecipesOfBG(int bg)
        {
            // Returns the stored list itself, so changes made by the caller alter the index. An
            // unknown bg throws KeyNotFoundException.
            return bgRecipeDic[bg];
        }

        /// <summary>
        /// Every recipe id must appear in items, and extra items are allowed. Example: recipe [3,
        /// 5] passes with items [5, 9, 3] and fails with [5, 9]. The count check only rejects
        /// early. A recipe with no ids matches any list.
        /// </summary>
        private bool IsRecipeOK(IMP_RecipeWeight recipe, List<int> items)
        {
            List<int> recipeIDs = recipe.GetItemIDs();
            if (items.Count < recipeIDs.Count)
            {
                return false;
            }
            for (int i = 0; i < recipeIDs.Count; i++)
            {
                int id = recipeIDs[i];
                if (!items.Contains(id))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// All three indexes are cleared first, so rows from earlier data do not linger.
        /// </summary>
        public void Update(JSONNode data)
        {
            recipeWeightDic.Clear();
            avatarRecipeDic.Clear();
            bgRecipeDic.Clear();
            foreach (JSONNode n in data.GetCollection("content"))
            {
                IMP_RecipeWeight recipeWeight = new MP_RecipeWeight();
                recipeWeight.Update(n);
                recipeWeightDic[recipeWeight.recipe_id] = recipeWeight;
                AddAvatarRecipe(recipeWeight);
                AddBgRecipe(recipeWeight);
            }
        }

        private void AddAvatarRecipe(IMP_RecipeWeight recipe)
        {
            if (!avatarRecipeDic.ContainsKey(recipe.avatar_id))
            {
                avatarRecipeDic[recipe.avatar_id] = new List<IMP_RecipeWeight>();
            }
            avatarRecipeDic[recipe.avatar_id].Add(recipe);
        }

        private void AddBgRecipe(IMP_RecipeWeight recipe)
        {
            if (!bgRecipeDic.ContainsKey(recipe.bg))
            {
                bgRecipeDic[recipe.bg] = new List<IMP_RecipeWeight>();
            }
            bgRecipeDic[recipe.bg].Add(recipe);
        }



    }
}
