using UnityEngine;

namespace TorreDor
{
    public class ShareMediator : ManagedMediator<IShareView>
    {
        [Inject]
        public IUser user { set; get; }

        [Inject]
        public ICommonConfirm commonConfirmContext { set; get; }

        protected override void WireUp()
        {
			view.onCancel += OnCancel;
            base.WireUp();
        }

        protected override void TearDown()
        {
			view.onCancel -= OnCancel;
            base.TearDown();
        }

        public override void RefreshView()
        {
            audioService.Play(AudioId.MenuAppearance);
        }

        void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!Cancel");
        }
    }
}
