/*
 * Shows the recipe animation popup. MypageRecipeMediator dispatches ShowMypageRecipeAniSignal with
 * an avatar ID, its item IDs and an animation; OnRecipeAni stores them, and OnShow passes them to
 * the view. The signal has to fire before the screen opens, because OnShow reads only the stored
 * values.
 */
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.mediation.impl;
using calmefen;
using Pitaya;

namespace TorreDor
{
    public class MypageRecipeAniMediator : ManagedMediator<IMypageRecipeAniView>
    {
        int avatarID { get; set; }
        List<int> items { get; set; }
        IAvatarAnimation animation { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public ShowMypageRecipeAniSignal recipeAni { get; set; }

        protected override void WireUp()
        {
            view.onCancel += OnCancel;
            recipeAni.AddListener(OnRecipeAni);
        }

        protected override void TearDown()
        {
            view.onCancel -= OnCancel;
            recipeAni.RemoveListener(OnRecipeAni);
        }

        public void OnRecipeAni(int param_avatarID, List<int> param_items, IAvatarAnimation param_animation)
        {
            this.avatarID = param_avatarID;
            this.items = param_items;
            this.animation = param_animation;
        }

        protected override void OnShow()
        {
            // A view that is already Visible or in Background is not given the animation again.
            if (_viewState == UIFlow.ViewState.Background || _viewState == UIFlow.ViewState.Visible) return;
            audioService.Play(AudioId.MenuAppearance, true);
            view.AddAnimation(avatarID, items, animation);
            base.OnShow();
        }

        protected override void OnHide()
        {
            base.OnHide();
        }

        void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton, true);
            // The popup closes through the same "!Cancel" event that the my page uses for back.
            managedViewEvent.Dispatch("!Cancel");
        }
    }
}
