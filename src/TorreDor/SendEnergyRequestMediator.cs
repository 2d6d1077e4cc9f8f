/*
 * Closes the energy request popup: cancel and escape both play the button sound and dispatch the
 * screen's cancel event.
 */
namespace TorreDor
{
    public class SendEnergyRequestMediator : ManagedMediator<ISendEnergyRequestView>
    {
        protected override void WireUp()
        {
            view.onCancel += OnCancel;
        }

        protected override void TearDown()
        {
            view.onCancel -= OnCancel;
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            // Escape calls OnCancel directly, without the view's delay.
            OnCancel();
        }

        void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch(_screenId + "!Cancel");
        }
    }
}
