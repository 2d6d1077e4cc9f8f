/*
 * Mediates the main avatar screen: hands the user to the backpack and leaves for gacha, fight
 * or back.
 */
namespace TorreDor
{
    public class AvatarMediator : ManagedMediator<IAvatarView>
    {
        [Inject]
        public IUser user { get; set; }

        protected override void WireUp()
        {
            view.onBack += OnBack;
            view.onCancel += OnBack;
            view.onFight += OnFight;
            view.onGacha += OnGacha;
            view.onApplicationQuit += OnApplicationQuit;
        }

        protected override void TearDown()
        {
            view.onBack -= OnBack;
            view.onCancel -= OnBack;
            view.onFight -= OnFight;
            view.onGacha -= OnGacha;
            view.onApplicationQuit -= OnApplicationQuit;
        }

        public override void RefreshView()
        {
            view.InitBackpack(user, localizationService);
            view.OnShow();
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            view.OnEsc();
        }

        void OnBack()
        {
            audioService.Play(AudioId.NeutralButton);
            view.CleanGAF();
            managedViewEvent.Dispatch("!Back");
        }

        void OnFight()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!" + ViewEvent.StartLevel);
        }

        void OnGacha()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!ShowGacha");
        }

        void OnApplicationQuit()
        {
            escSignal.Dispatch();
        }
    }
}
