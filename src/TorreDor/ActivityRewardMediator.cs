/*
 * Mediates the activity reward screen: lists the missions of the event map the user is in (the
 * activity the HUD's activity reward button is shown for) and gives a finished mission's reward.
 */
namespace TorreDor
{
    /// <summary>
    /// Lists the missions of the event map set in the activity config service and pays out a
    /// finished mission's reward. A claim adds the reward, sets the mission's state to 2, saves the
    /// user and redraws the list. Closing plays the button sound, has the view clear its rows after
    /// its delay and dispatches a popup close. Esc does the same.
    /// </summary>
    public class ActivityRewardMediator : ManagedMediator<IActivityRewardView>
    {
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public INewActivityConfigList newActivityConfigList { get; set; }

        [Inject]
        public IRewardDic rewardDic { get; set; }

        [Inject]
        public IRewardHelper rewardHelper { get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }

        protected override void WireUp()
        {
            view.onClose += OnClose;
            view.onGetAward += OnGetAward;
        }

        protected override void TearDown()
        {
            view.onClose -= OnClose;
            view.onGetAward -= OnGetAward;
        }

        public override void RefreshView()
        {
            int activityId = ModelInstance.Instance.acitivtyConfigService.currentEventMapId;
            view.RefreshItems(newActivityConfigList.GetConfigListByActivityId(activityId), localizationService, rewardDic, user.activityRewardMissionData);
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            OnClose();
        }

        void OnClose()
        {
            audioService.Play(AudioId.NeutralButton);
            view.DelayDestotyTrbGrid();
            managedViewEvent.Dispatch(PopupActionEvent.Close);
        }

        void OnGetAward(NewActivityItemConfig config)
        {
            audioService.Play(AudioId.NeutralButton);
            rewardHelper.AddRewardByID(config.rewardCount, true);
            // State 2 makes the row show the done mark and hide the get button, which is shown
            // only at state 1, so the reward cannot be claimed twice.
            user.activityRewardMissionData.SetMissionState(config.id, 2);
            saveUser.Dispatch(false);
            RefreshView();
        }
    }
}
