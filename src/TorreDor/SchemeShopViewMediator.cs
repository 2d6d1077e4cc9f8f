/*
 * Mediates the scheme shop. It subscribes to the view's cancel event in WireUp and removes it in
 * TearDown, and it plays the appearance sound on showing. On cancel it plays a button sound and
 * dispatches "!Cancel".
 */
using UnityEngine;

namespace TorreDor
{
    public class SchemeShopViewMediator : ManagedMediator<ISchemeShopView>
    {
        [Inject]
        public IUser user { set; get; }

        protected override void WireUp()
        {
            view.onCancel += OnCancel;
        }

        protected override void TearDown()
        {
            view.onCancel -= OnCancel;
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
    }
}
