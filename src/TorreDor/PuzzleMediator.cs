/*
 * Mediates the puzzle album screen. Wiring gives the view the localization service, and showing
 * passes it the player, the puzzle configuration and the event state. The event-map flag decides
 * whether the event book opens at once. Close and share play the button sound and dispatch a close
 * or a share-screen request, and award results from the view save the player only when an award
 * was given.
 */
using Pitaya.Services;

namespace TorreDor
{
    public class PuzzleMediator : ManagedMediator<IPuzzleView>
    {
        [Inject] public IUser user { get; set; }
        [Inject] public IPuzzleMissionConfigList missionConfigList { get; set; }
        [Inject] public IRewardDic rewardDic { get; set; }
        [Inject] public ISettings settings { get; set; }
        [Inject] public IActivityConfig activityConfig { get; set; }
        [Inject] public ILocalMailDic localMail { get; set; }
        [Inject] public ILevelList levelList { get; set; }
        [Inject] public IPitayaService pitaya { get; set; }
        [Inject] public SaveUserSignal saveUser { get; set; }

        protected override void WireUp()
        {
            // Set in WireUp, before any show, because opened books are handed this service.
            view.localizationService = localizationService;
            view.onClose += OnClose;
            view.onShare += OnShare;
            view.onGetAward += OnGetAward;
        }

        protected override void TearDown()
        {
            view.onClose -= OnClose;
            view.onShare -= OnShare;
            view.onGetAward -= OnGetAward;
        }

        protected override void OnShow()
        {
            audioService.Play(AudioId.MenuAppearance, true);
            view.InitPuzzleView(user, missionConfigList, rewardDic, settings, uiFlow, activityConfig, localMail);
            // Must follow InitPuzzleView, since the cover refresh and book opening it triggers
            // return early until the view has the player.
            view.SetEvent(activityConfig.eventMap, activityConfig.currentEventMapId, levelList.isInEventMap);
            base.OnShow();
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            OnClose();
        }

        void OnClose()
        {
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch(_screenId + "!Close");
        }

        void OnShare()
        {
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch("!ShowShare");
        }

        void OnGetAward(bool got)
        {
            // The view gives the reward itself; a finished award is saved and the share gift
            // redrawn.
            if (got)
            {
                saveUser.Dispatch(true);
                view.UpdateShareGift();
            }
        }
    }
}
