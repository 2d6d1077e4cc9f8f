/*
 * Mediates the level unlock popup for uiState.unlockLevel.currentUnlockLevel; cancel closes it.
 */
namespace TorreDor
{
    public class LevelUnlockMediator : ManagedMediator<ILevelUnlockView>
    {
        [Inject]
        public IUIState uiState { get; set; }

        protected override void WireUp()
        {
            view.onCancel += OnCancel;
        }

        protected override void TearDown()
        {
            view.onCancel -= OnCancel;
        }

        public override void RefreshView()
        {
            audioService.Play(AudioId.MenuAppearance);
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            OnCancel();
        }

        void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton);
            uiState.unlockLevel.state = UIState.UnlockLevel.CLOSE;
            managedViewEvent.Dispatch(PopupActionEvent.Cancel);
        }
    }
}
