/*
 * Runs the popup opened from a mission's link. On show, it fills the view with that mission from
 * uiState.uniteLinkMission, its reward from rewardDic and its localized description. The close
 * button, Escape and the link button all close the popup through the same close event.
 */
namespace TorreDor
{
    public class UniteMediator : ManagedMediator<IUniteView>
    {
        [Inject] public IUIState uiState { get; set; }
        [Inject] public IRewardDic rewardDic { get; set; }

        protected override void WireUp()
        {
            view.onClose += OnClose;
            view.onLinkTo += OnLinkTo;
        }

        protected override void TearDown()
        {
            view.onClose -= OnClose;
            view.onLinkTo -= OnLinkTo;
        }

        protected override void OnShow()
        {
            audioService.Play(AudioId.MenuAppearance, true);
            // The mission whose link was tapped on the mission screen.
            IMissionConfig mission = uiState.uniteLinkMission.missionConfig;
            // With no mission config, the view keeps whatever it showed before.
            if (mission != null)
            {
                view.SetContext(mission, rewardDic.GetItemByID(mission.packId), localizationService.GetText(mission.missionKey));
            }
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

        void OnLinkTo()
        {
            // Leaving for the linked screen closes the mission screen behind this one too.
            OnClose();
            // The callback is optional; without it only this popup closes.
            if (uiState.uniteLinkMission.onCloseMission != null)
            {
                uiState.uniteLinkMission.onCloseMission();
            }
        }
    }
}
