/*
 * Mediates the event special level popup: starts the event level or cancels.
 */
namespace TorreDor
{
    public class EventSpecialLevelMediator : ManagedMediator<IEventSpecialLevelView>
    {
        protected override void WireUp()
        {
            view.onStart += OnStart;
            view.onCancel += OnCancel;
        }

        protected override void TearDown()
        {
            view.onStart -= OnStart;
            view.onCancel -= OnCancel;
        }

        public override void RefreshView()
        {
            // Refresh only plays the appearance sound; it sets none of the view's texts.
            audioService.Play(AudioId.MenuAppearance);
        }

        /// <summary>
        /// Esc behaves as the cancel button: the sound plays and the Cancel action is dispatched.
        /// </summary>
        protected override void OnEsc()
        {
            base.OnEsc();
            OnCancel();
        }

        void OnStart()
        {
            audioService.Play(AudioId.NeutralButton);
            // Start is dispatched as a named view event, "!" plus ViewEvent.StartEventLevel, not
            // as a PopupActionEvent, and the popup is not closed here.
            managedViewEvent.Dispatch("!" + ViewEvent.StartEventLevel);
        }

        void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch(PopupActionEvent.Cancel);
        }
    }
}
