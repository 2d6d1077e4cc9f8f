/*
 * Mediates the continuous login bonus popup shown once on the first map visit of a login day.
 */
namespace TorreDor
{
    public class ContinousLoginBonusMediator : ManagedMediator<IContinousLoginBonusView>
    {
        [Inject]
        public IUser user { get; set; }

        protected override void WireUp()
        {
            view.onClose += OnClose;
        }

        protected override void TearDown()
        {
            view.onClose -= OnClose;
        }

        public override void RefreshView()
        {
            audioService.Play(AudioId.MenuAppearance);
            // The view checks every day up to this one and caps a larger day at its last mark.
            view.SetDay(user.curContinousLoginDay);
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            OnClose();
        }

        /// <summary>
        /// Shared by the close button and Esc: it plays the button sound, clears the user's
        /// isFirstContinousLogin flag and closes the popup.
        /// </summary>
        void OnClose()
        {
            audioService.Play(AudioId.NeutralButton);
            user.isFirstContinousLogin = false;
            managedViewEvent.Dispatch(PopupActionEvent.Close);
            // After closing it asks for at most one follow-up popup. The old-player call-back
            // popup wins over the newbie activity, and when neither flag is set nothing follows.
            if (user.shouldShowCallBack)
            {
                managedViewEvent.Dispatch("!ShowPopupCallBackOldPlayer");
            }
            else if (user.shouldShowNewBieActivity)
            {
                managedViewEvent.Dispatch("!ShowNewBieActivity");
            }
        }
    }
}
