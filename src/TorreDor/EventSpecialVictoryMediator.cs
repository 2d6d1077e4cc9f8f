/*
 * Mediates the popup shown for an event special level already won; it only closes.
 */
namespace TorreDor
{
    public class EventSpecialVictoryMediator : ManagedMediator<IEventSpecialVictoryView>
    {
        protected override void WireUp()
        {
            view.onQuit += OnQuit;
        }

        protected override void TearDown()
        {
            view.onQuit -= OnQuit;
        }

        /// <summary>
        /// Refresh plays the appearance sound and fills nothing in on the view.
        /// </summary>
        public override void RefreshView()
        {
            audioService.Play(AudioId.MenuAppearance);
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            OnQuit();
        }

        /// <summary>
        /// The popup's only way out, shared by the quit button and Esc: it closes with
        /// PopupActionEvent.Close, and nothing else follows.
        /// </summary>
        void OnQuit()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch(PopupActionEvent.Close);
        }
    }
}
