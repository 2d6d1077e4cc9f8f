/*
 * Mediates the newbie activity popup; closing it marks it as shown.
 */
namespace TorreDor
{
    public class NewBieActivityMediator : ManagedMediator<INewBieActivityView>
    {
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }

        protected override void WireUp()
        {
            view.onClose += OnClose;
        }

        protected override void TearDown()
        {
            view.onClose -= OnClose;
        }

        /// <summary>
        /// Refreshing only plays the menu appearance sound; the title and description labels are
        /// left as the view already has them.
        /// </summary>
        public override void RefreshView()
        {
            audioService.Play(AudioId.MenuAppearance);
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            OnClose();
        }

        /// <summary>
        /// The shown flag is cleared and saved before the Close event goes out, and Escape takes
        /// this same path, so either way of leaving counts as shown.
        /// </summary>
        void OnClose()
        {
            audioService.Play(AudioId.NeutralButton);
            user.shouldShowNewBieActivity = false;
            saveUser.Dispatch(false);
            managedViewEvent.Dispatch(PopupActionEvent.Close);
        }
    }
}
