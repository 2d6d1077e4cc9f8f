/*
 * Mediates the notice screen: cancel sends a Cancel event prefixed with the screen's flow id,
 * while a notice press only plays the button sound.
 */
namespace TorreDor
{
    public class NoticeMediator : ManagedMediator<INoticeView>
    {
        protected override void WireUp()
        {
            view.onCancel += OnCancel;
            view.onNotice += OnNotice;
        }

        protected override void TearDown()
        {
            view.onCancel -= OnCancel;
            view.onNotice -= OnNotice;
        }

        /// <summary>
        /// Escape is handed on to the view's own OnEsc, not to OnCancel.
        /// </summary>
        protected override void OnEsc()
        {
            base.OnEsc();
            view.OnEsc();
        }

        void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch(_screenId + "!Cancel");
        }

        void OnNotice()
        {
            audioService.Play(AudioId.NeutralButton, true);
        }
    }
}
