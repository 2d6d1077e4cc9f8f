/*
 * Mediates the my page share panel: cancel closes it, each network button opens that share.
 */
namespace TorreDor
{
    /// <summary>
    /// Each handler bound here is removed in TearDown, so a screen that is replaced keeps none of
    /// them and wiring a new screen does not add them twice.
    /// </summary>
    public class MypageShareMediator : ManagedMediator<IMypageShareView>
    {
        protected override void WireUp()
        {
            view.onCancel += OnCancel;
            view.onLine += OnLine;
            view.onTwitter += OnTwitter;
            view.onFacebook += OnFacebook;
        }

        protected override void TearDown()
        {
            view.onCancel -= OnCancel;
            view.onLine -= OnLine;
            view.onTwitter -= OnTwitter;
            view.onFacebook -= OnFacebook;
        }

        /// <summary>
        /// Escape runs the base handling and then acts as the cancel button, so it plays the same
        /// sound and sends the same Cancel event.
        /// </summary>
        protected override void OnEsc()
        {
            base.OnEsc();
            OnCancel();
        }

        void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch(PopupActionEvent.Cancel);
        }

        /// <summary>
        /// Each share handler only plays the button sound and dispatches its own share string on
        /// the managed view event; the share itself is opened by whatever listens for that string.
        /// </summary>
        void OnLine()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!ShareLine");
        }

        void OnTwitter()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!ShareTwitter");
        }

        void OnFacebook()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!ShareFacebook");
        }
    }
}
