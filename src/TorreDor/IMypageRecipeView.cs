/*
 * Contract for the my page recipe list: recipes are added and laid out, and a click raises
 * onClickRecipe with clickRecipeID set.
 */
using System;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMypageRecipeView : IWireableView, IMediatableView
    {
        event Action onCancel;
        event Action onClickRecipe;
        event Action onGacha;

        int clickRecipeID { get; set; }

        void AddRecipe(int recipeID, List<string> itemIcons, bool isRecipOK, int avatarID, List<int> items, int miniID, IAvatarAnimation animation, string desc);
        void Reposition();
    }
}
