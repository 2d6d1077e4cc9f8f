/*
 * Runs the recipe list of the my page. RefreshView lists every recipe of the current background
 * with its item icons, marking the items the user lacks, and an idle animation for the avatar type
 * of the recipe. Clicking a recipe looks up its animation, sends it through
 * ShowMypageRecipeAniSignal to MypageRecipeAniMediator, and opens the animation screen. Cancelling
 * resumes dragging on the my page before this screen closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.mediation.impl;
using calmefen;
using Pitaya;

namespace TorreDor
{
    public class MypageRecipeMediator : ManagedMediator<IMypageRecipeView>
    {
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IMP_RecipeWeightDic mpRecipeDic { get; set; }

        [Inject]
        public IAvatarItemDic avatarItemDic { get; set; }

        [Inject]
        public ICharacterInfoList avatarDic { get; set; }

        [Inject]
        public IAvatarAnimationList avatarAnimations { get; set; }

        [Inject] 
        public ResumeMypageDragSignal resumeMyPageDrag { get; set; }

        [Inject]
        public ShowMypageRecipeAniSignal showRecipeAni { get; set; }

        protected override void WireUp()
        {
            view.onCancel += OnCancel;
            view.onClickRecipe += OnClickRecipe;
            view.onGacha += OnGacha;
        }

        protected override void TearDown()
        {
            view.onCancel -= OnCancel;
            view.onClickRecipe -= OnClickRecipe;
            view.onGacha -= OnGacha;
        }

        protected override void OnShow()
        {
            if (_viewState == UIFlow.ViewState.Background || _viewState == UIFlow.ViewState.Visible) return;
            audioService.Play(AudioId.MenuAppearance, true);
            base.OnShow();
        }
        public override void RefreshView()
        {
            int bgId = user.myPageData.currentBGID;
            List<int> itemsOfBg = user.myPageData.GetItemsOfbg(bgId);
            List<IMP_RecipeWeight> recipesOfBg = mpRecipeDic.GetRecipesOfBG(bgId);
            IMP_RecipeWeight recipe;
            for (int j = 0; j < recipesOfBg.Count; j++)
            {
                recipe = recipesOfBg[j];
                KeyValuePair<bool, List<string>> recipeItemByOwned = GetRecipeItems(recipe, itemsOfBg);
                ICharacterInfo avatar = avatarDic.GetCharacterByID(recipe.avatar_id);
                IAvatarAnimation ani;
                int avatarType = user.avatarData.GetAvatarType(recipe.avatar_id);
                // Each entry uses the idle animation of the avatar's type rather than the recipe's
                // own animation, which is used only after a click.
                ani = avatarAnimations.GetAnimationOfType(avatarType, null, 0, "idle");
                // Key from GetRecipeItems says whether every item is owned, and Value holds the
                // icon names.
                view.AddRecipe(recipe.recipe_id, recipeItemByOwned.Value, recipeItemByOwned.Key, avatarType, new List<int>(), 0, ani, recipe.desc);
            }
            view.Reposition();
        }

        /// <summary>
        /// A missing item has "!" put before its icon name, and any missing item makes the bool
        /// false; for example, items 4 and 8 with only 4 owned give false plus the icon of 4 and
        /// "!" with the icon of 8. An empty recipe gives true and an empty list.
        /// </summary>
        KeyValuePair<bool, List<string>> GetRecipeItems(IMP_RecipeWeight recipe, List<int> itemsOfBg)
        {
            List<string> itemsByOwned = new List<string>();
            bool isFullCollect = true;
            List<int> items = recipe.GetItemIDs();
            for (int j = 0; j < items.Count; j++)
            {
                int item = items[j];
                IAvatarItem avatarItem = avatarItemDic.GetAvatarItemByID(item);
                if (!itemsOfBg.Contains(item))
                {
                    isFullCollect = false;
                    itemsByOwned.Add("!" + avatarItem.icon_name);
                }
                else
                {
                    itemsByOwned.Add(avatarItem.icon_name);
                }      
            }
            return new KeyValuePair<bool, List<string>>(isFullCollect, itemsByOwned);
        }

        void OnCancel()
        {
            // MypageMediater listens for this signal and calls ResumeDrag on its view.
            resumeMyPageDrag.Dispatch();
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch("!Cancel");
        }

        void OnClickRecipe()
        {
            IMP_RecipeWeight recipe = mpRecipeDic.GetRecipeByID(view.clickRecipeID);
            IAvatarAnimation aniConfig = avatarAnimations.GetAnimationByID(recipe.aninamtion_id);

            // The signal is dispatched before the screen event, so MypageRecipeAniMediator already
            // holds the avatar, items and animation when its OnShow runs.
            showRecipeAni.Dispatch(recipe.avatar_id, recipe.GetItemIDs(), aniConfig);
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch("!ShowRecipeAni");
        }

        void OnGacha()
        {
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch(_screenId + "!ShowGacha");
        }
    }
}
