/*
 * Mediates the level unlock popup for uiState.unlockLevel.currentUnlockLevel: it shows the lock's
 * cost in friend points and in coins (level_lock) and the player's friend points. Choosing a way
 * to pay opens its confirm panel when the player has enough, else the "out of" notice; confirming
 * pays, closes the popup and dispatches UnlockLevelSignal, which the world map takes to record the
 * unlock and start the level. Cancel closes it.
 */
using Pitaya.Services;

namespace TorreDor
{
    public class LevelUnlockMediator : ManagedMediator<ILevelUnlockView>
    {
        [Inject]
        public IUIState uiState { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public ILevelUnlockList levelUnlockList { get; set; }

        [Inject]
        public UnlockLevelSignal unlockLevelSignal { get; set; }

        [Inject]
        public IPitayaService pitaya { get; set; }

        protected override void WireUp()
        {
            // Each handler added here is removed again in TearDown, so the two lists have to stay
            // in step.
            view.onCancel += OnCancel;
            view.unlockWithFP += OnUnlockWithFP;
            view.unlockWithCoin += OnUnlockWithCoin;
            view.confirUnlockWithFP += OnConfirmFP;
            view.confirUnlockWithCoin += OnConfirmCoin;
        }

        protected override void TearDown()
        {
            view.onCancel -= OnCancel;
            view.unlockWithFP -= OnUnlockWithFP;
            view.unlockWithCoin -= OnUnlockWithCoin;
            view.confirUnlockWithFP -= OnConfirmFP;
            view.confirUnlockWithCoin -= OnConfirmCoin;
        }

        public override void RefreshView()
        {
            // Each cost is written twice, once for the choice and once for the confirm panel, and
            // the totals are shown as text.
            audioService.Play(AudioId.MenuAppearance);
            ILevelUnlock config = Config();
            view.costFP = config.costFP.ToString();
            view.confirmFP = config.costFP.ToString();
            view.costCoin = config.costCoin.ToString();
            view.confirmCoin = config.costCoin.ToString();
            view.totalFP = user.friendPoint.ToString();
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            // Escape behaves like Cancel once the base handling has run.
            OnCancel();
        }

        ILevelUnlock Config()
        {
            // The config is looked up again on every call, so each handler uses the level
            // currently in uiState.
            return levelUnlockList.GetLevelUnlockConfig(uiState.unlockLevel.currentUnlockLevel);
        }

        void OnUnlockWithFP()
        {
            audioService.Play(AudioId.NeutralButton);
            // The comparison is >=, so a player holding exactly the cost, such as 30 points
            // against a cost of 30, moves on to the confirm panel.
            if (user.friendPoint >= Config().costFP)
            {
                view.SwitchToFP();
            }
            else
            {
                view.ShowOutOf(localizationService.GetText("ui_level_lock_out_of_fp_title"), localizationService.GetText("ui_level_lock_out_of_fp_desc"));
            }
        }

        void OnUnlockWithCoin()
        {
            audioService.Play(AudioId.NeutralButton);
            if (user.coin >= Config().costCoin)
            {
                view.SwitchToCoin();
            }
            else
            {
                view.ShowOutOf(localizationService.GetText("ui_level_lock_out_of_coin_title"), localizationService.GetText("ui_level_lock_out_of_coin_desc"));
            }
        }

        void OnConfirmFP()
        {
            int cost = Config().costFP;
            // The balance is checked again on confirm; if it is short, nothing happens and the
            // popup stays open.
            if (user.friendPoint < cost)
            {
                return;
            }
            // Friend points are only reduced on user, while coins below go through
            // user.HandleCoin, whose result is passed to pitaya.syncEcnomicLaw under the tag
            // LevelUnlock.
            user.friendPoint -= cost;
            Unlock();
        }

        void OnConfirmCoin()
        {
            int cost = Config().costCoin;
            if (user.coin < cost)
            {
                return;
            }
            pitaya.syncEcnomicLaw(user.HandleCoin(0, -cost, 0, "LevelUnlock", 1L), "LevelUnlock");
            Unlock();
        }

        void Unlock()
        {
            // The level is read before OnCancel changes the unlock state, so the level dispatched
            // is the one that was paid for.
            int level = uiState.unlockLevel.currentUnlockLevel;
            OnCancel();
            unlockLevelSignal.Dispatch(level);
        }

        void OnCancel()
        {
            // The confirm path also passes through here, so it plays the button sound as well.
            audioService.Play(AudioId.NeutralButton);
            uiState.unlockLevel.state = UIState.UnlockLevel.CLOSE;
            managedViewEvent.Dispatch(PopupActionEvent.Cancel);
        }
    }
}
