/*
 * Mediates the item shop. It subscribes to the view's events in WireUp and removes them in
 * TearDown, and it plays a sound on showing and on each button. It answers the two clicks by
 * dispatching managed view events that either close the shop or switch to the scheme shop.
 */
using UnityEngine;

namespace TorreDor
{
    public class ItemShopViewMediator : ManagedMediator<IItemShopView>
    {
        [Inject]
        public IUser user { set; get; }

        protected override void WireUp()
        {
            view.onCancel += OnCancel;
            view.onSelectItem += OnSelectItem;
        }

        protected override void TearDown()
        {
            view.onCancel -= OnCancel;
            view.onSelectItem -= OnSelectItem;
        }


        protected override void OnShow()
        {
            audioService.Play(AudioId.MenuAppearance);
            base.OnShow();
        }

        protected override void OnHide()
        {
            base.OnHide();
        }

        void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!Cancel");
        }

        void OnSelectItem()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!ShowSchemeItemShop");
        }
    }
}
