/*
 * Fills the unlocked-corner popup with text and a picture chosen by level. The level is the user's
 * max level index, unless the global UI state holds a one-shot eventCornerLevel override. If the
 * unlock config for that level has the event name "welcome", it supplies the text; otherwise the
 * matching unlockCornerDic entry supplies the text and a jump URL. Closing dispatches this
 * screen's close event. It then either hands over to the check-in popup or, after an optional
 * continuous-login bonus event, queues unlockEntrySignal on the main thread.
 */
namespace TorreDor
{
    public class CornerTreasureMediator : ManagedMediator<ICornerTreasureView>
    {
        [Inject]
        public ILocalizationService localizationService
        {
            get;
            set;
        }
        
        [Inject]
        public UnlockEntrySignal unlockEntrySignal { get; set; }
        
        [Inject]
        public IUser user { get; set; }
        
        [Inject]
        public IUnlockConfigList unlockConfigList { get; set; }
        
        [Inject]
        public IActivityConfig activityConfig { get; set; }
        
        [Inject]
        public IUIState uiState { get; set; }
        
        protected override void OnEsc()
        {
            base.OnEsc();
            // Escape is forwarded to the view after the base handling, so any close behaviour is
            // left to the view's OnEsc.
            view.OnEsc();
        }
        
        protected override void WireUp()
        {
            // The handler is removed in TearDown; the base WireUp still runs after the view
            // hookup.
            view.onClose += OnCloseButtonClicked;
            base.WireUp();
        }
		
        protected override void TearDown()
        {
            view.onClose -= OnCloseButtonClicked;
            base.TearDown();
        }
        
        public override void OnRemove()
        {
            base.OnRemove();
        }
        
        public override void RefreshView()
        {
            audioService.Play(AudioId.MinikkoGet, true);
            
            base.RefreshView();
            
            int level_index = user.maxLevelIndex;
            // The override is read through ModelInstance rather than the injected uiState, and
            // zeroed after use so it applies to one popup only. For example, eventCornerLevel 12
            // with maxLevelIndex 30 shows level 12's entry and leaves 0 for the next refresh.
            if (ModelInstance.Instance.uIState.eventCornerLevel > 0) {  // 兼容maxlevel, 活动解锁广场
                level_index = ModelInstance.Instance.uIState.eventCornerLevel;
                ModelInstance.Instance.uIState.eventCornerLevel = 0;
            }
            
            IUnlockConfig unlockConfig = unlockConfigList.GetUnlockConfig(level_index);
            // A null config falls through to the dictionary lookup; a "welcome" config uses its
            // desc and title directly as localization keys.
            if (unlockConfig != null && unlockConfig.eventName == "welcome")
            {
                view.SetInfo(localizationService.GetText(unlockConfig.desc), localizationService.GetText(unlockConfig.title), unlockConfig.pic);
            }
            else
            {
                // If no key equals level_index, neither SetInfo nor jumpURL is set during this
                // refresh.
                foreach (var pair in unlockConfigList.unlockCornerDic)
                {   
                    if (pair.Key == level_index)
                    {   
                        // Only desc gets the "map_" prefix before localization; a desc of
                        // "corner3" would be looked up as "map_corner3", while title is used as
                        // is.
                        view.SetInfo(localizationService.GetText("map_" + pair.Value.desc), localizationService.GetText(pair.Value.title), pair.Value.pic);  // 解锁广场title desc
                                                                                                                                                                                   
                        view.jumpURL = pair.Value.url;
                        break;
                    }
                }
            }
        }

        private void OnCloseButtonClicked()
        {
            audioService.Play(AudioId.NeutralButton, true);
            // The close event carries this screen's id as a prefix, unlike the bare "!Cancel" used
            // by the confirm mediators.
            managedViewEvent.Dispatch(_screenId + "!Close");

            // When a check-in day is pending, the method sets popupCheckInContinue and returns
            // early, so neither the login bonus event nor unlockEntrySignal is dispatched on that
            // path.
            if (user.hasCheckInDay)
            {
                user.popupCheckInContinue = true;
                managedViewEvent.Dispatch("!ShowPopupCheckIn");
                return;
            }
            else
            {
                if (user.isFirstContinousLogin)
                {
                    managedViewEvent.Dispatch("!ShowContinousLoginBonus");
                }
            }

            // This is reached only when there is no check-in day. The signal is dispatched on the
            // main thread after a 0.5 delay, after any continuous-login bonus event has gone out.
            Loom.QueueOnMainThread(
                ()=>{
                    unlockEntrySignal.Dispatch();
                },
                0.5f
            );
        }
    }
}
