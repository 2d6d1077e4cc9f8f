/*
 * Runs the event map chooser: RefreshView lists the configured event map ids and shows the
 * entrance icon, and choosing an event switches the game into that event's map. EventIn must set
 * the activity type before it asks for the map id. It then updates the map data and the level list
 * before requesting the map change. Close and Esc both hide the entrance icon and close the
 * screen.
 */
namespace TorreDor
{
    public class EventMapSelectMediator : ManagedMediator<IEventMapSelectView>
    {
        [Inject]
        public IUser user { get; set; }
        [Inject]
        public IMissionConfigList missionConfigs { get; set; }
        [Inject]
        public IRewardDic rewardDic { get; set; }
        [Inject]
        public IAudioService audioService { get; set; }
        [Inject]
        public ILocalizationService localizationService { get; set; }
        [Inject]
        public ManagedViewEventSignal managedViewEvent { get; set; }
        [Inject]
        public MissionDoneSignal missionDoneSignal { get; set; }
        [Inject]
        public IUIState UIState { get; set; }
        [Inject]
        public IActivityConfig activity { get; set; }
        [Inject]
        public UpdateWorldMapStartLevel updateWorldMapStartLevel { get; set; }
        [Inject]
        public EventMapEntranceIconSignal eventMapEntranceIconSignal { get; set; }

        protected override void WireUp()
        {
            view.onClose += Close;
            view.onEventIn += EventIn;
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            Close();
        }

        protected override void TearDown()
        {
            view.onClose -= Close;
            view.onEventIn -= EventIn;
        }

        public override void RefreshView()
        {
            view.UpdateMapItems(activity.eventMapIdList);
            view.SetEntranceIconActive(true, 0.45f);
        }

        public void EventIn(ActivityType activityTpye)
        {
            //记录选择的活动类型
            activity.currentActivityType = activityTpye;
            //对应活动类型请求活动配置表,获取活动的id
            var eventMapID = activity.GetEventMapId();
            // The map id depends on the currentActivityType set just above, so these two steps
            // can't be swapped.
            activity.currentEventMapId = eventMapID;
            activity.UpdateActivityMapData(eventMapID);
            // Static map state is reset so the event world map opens fresh instead of on a
            // previously viewed map.
            EventWorldMapView.lastMapIndex = -1;
            EventWorldMapMediator.haveEnteredEvent = false;
            WorldMapActivity.updateStartLevelId(activity);
            updateWorldMapStartLevel.Dispatch(LevelType.EVENT_AREAR_START_LEVEL);
            // The level list is pointed at the first event level, serial levels are cleared and
            // the event-map flag is set, so later screens treat play as inside the event.
            ModelInstance.Instance.levelListService.currentLevelIndex = LevelType.EVENT_AREAR_START_LEVEL;
            ModelInstance.Instance.levelListService.serialLevelLevels = null;
            ModelInstance.Instance.levelListService.isInEventMap = true;
            managedViewEvent.Dispatch(_screenId + '!' + "ShowChangeMap");
            // The entrance icon signal goes through Loom's main-thread queue with a 1.0f argument
            // instead of firing at once.
            Loom.QueueOnMainThread(() =>
            {
                eventMapEntranceIconSignal.Dispatch(true);
            }, 1.0f);

        }

        private void Close()
        {
            audioService.Play(AudioId.NeutralButton);
            // The entrance icon that RefreshView showed is hidden again before the close event is
            // dispatched.
            view.SetEntranceIconActive(false, 0f);
            managedViewEvent.Dispatch(_screenId + '!' + "Close");
        }
    }
}
