/*
 * Mediates the new puzzle piece popup: shows the piece the user just got (user.newPicId).
 */
namespace TorreDor
{
    public class GetNewPuzzleMediator : ManagedMediator<IGetNewPuzzleView>
    {
        [Inject]
        public IUser user { get; set; }

        protected override void WireUp()
        {
            view.onCancel += OnCancel;
            view.onConfirm += OnConfirm;
        }

        protected override void TearDown()
        {
            view.onCancel -= OnCancel;
            view.onConfirm -= OnConfirm;
        }

        public override void RefreshView()
        {
            audioService.Play(AudioId.MenuAppearance);
            view.SetNewPic(user.newPicId);
            // Passing false shows both the confirm and the cancel button, since the view hides
            // cancel only for a one-button layout.
            view.SetButtonType(false);
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            // Esc runs the base handling and then behaves like the cancel button.
            OnCancel();
        }

        void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch(PopupActionEvent.Cancel);
        }

        void OnConfirm()
        {
            audioService.Play(AudioId.NeutralButton);
            // Confirm dispatches the plain string "!Confirm", not a PopupActionEvent value, so
            // whoever handles it must match that exact string.
            managedViewEvent.Dispatch("!Confirm");
        }
    }
}
