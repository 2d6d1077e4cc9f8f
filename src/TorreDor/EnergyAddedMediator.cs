/*
 * Fills the energy-added view with localized texts and the current package's icon index before it
 * is shown. On Continue it plays a button sound and runs the pending completion handler held by
 * the buy-energy environment.
 */
namespace TorreDor
{
    public class EnergyAddedMediator : ManagedMediator<IEnergyAddedView>
    {
        [Inject] public IEnergy energy { get; set; }
        [Inject] public IBuyEnergyEnvironment buyEnergyEnvironment { get; set; }
        protected override void WireUp()
        {
            view.onContinue += Continue;
        }

        protected override void TearDown()
        {
            // Must mirror WireUp so Continue is never left subscribed twice.
            view.onContinue -= Continue;
        }

        protected override void OnShow()
        {
            view.titleText = localizationService.GetText("ui_energyadded_title");
            view.purchaseSuccessfulText = localizationService.GetText("ui_energyadded_purchase_successful_text");
            view.buttonContinueText = localizationService.GetText("button_continue");

            view.iconIndex = this.energy.currentPackage.index;

            base.OnShow();
        }

        void Continue()
        {
            audioService.Play(AudioId.NeutralButton);

            // With no pending handler, Continue only plays the sound.
            if (buyEnergyEnvironment.completeHandler != null)
            {
                buyEnergyEnvironment.completeHandler();
            }
        }
    }
}
