/*
 * Connects the editor HUD view to the level editor model and to the game's signals. WireUp
 * subscribes handlers to the view's events and the frame tick, and TearDown removes the same set
 * and switches editor input off. RefreshView fills the event-level range field, shows the brush
 * sprite and arms a half-second timer, after which OnFrameUpdate switches editor input on once.
 * Brush and category handlers change levelEditor.brushIndex and categoryIndex. Play and Close
 * dispatch the save, cleanup and view-event signals that leave the editor.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
/* Begin using statement definitions */

/* End using statement definitions */

namespace TorreDor {
	using System; 
	using System.Collections.Generic;

	public class EditorHUDMediator : ManagedMediator<IEditorHUDView> {
        /// <summary>
        /// float.MaxValue means no activation is pending; RefreshView sets a time, and
        /// OnFrameUpdate puts this value back after firing.
        /// </summary>
        private float _activateTime = float.MaxValue;
        /// <summary>
        /// Cleared by Close and passed to writeLevelsToDisk; EventLevelRange builds its own local
        /// list of the same name, so nothing in this class fills this field.
        /// </summary>
        private List<int> eventLevelOnline = new List<int>();
		[Inject] public IAudioService audioService          { get; set; }
		[Inject] public ActivateEditorInputSignal activateEditorInput { get; set; }
		[Inject] public ITickService tickService            { get; set; }
		[Inject] public ILevelEditor levelEditor            { get; set; }
        [Inject] public RemoveGameSignal removeGame         { get; set; }
        [Inject] public ILevelList levelList                { get; set; }
        [Inject] public WriteLevelsToDiskSignal writeLevelsToDisk { get; set; }
        [Inject] public SaveLevelSettingsSignal saveLevelSettingsSignal { get; set; }
        [Inject] public UpdateItemObjectiveSettingsSignal updateItemObjectives { get; set; }
        [Inject] public IConfigService configService        { get; set; }
        [Inject] public ManagedViewEventSignal managedViewEvent { get; set; }
        [Inject] public RefreshFromConfigSignal refreshConfig { get; set; }

        [Inject] public IActivityConfig activityConfig          { get; set; }
        [Inject] public INewActivityConfigList newActivityConfigList { get; set; }

		protected override void WireUp () {
			view.onSelectBrush      += SelectBrush;
			view.onPlay             += Play;
			view.onLevelSettings    += LevelSettings;
			view.onClose            += Close;
			view.onAdd              += OnAdd;
			view.onSubtract         += OnSubtract;
			view.onCycleBrush       += CycleBrush;
            view.onCycleCategory    += CycleCategory;
			view.onSetBrush         += OnSetBrush;
			view.onSetCategory      += OnSetCategory;
			
			tickService.onFrameUpdate += OnFrameUpdate;

			// Position i in this list is the category index the view raises through onSetCategory
			// when that key is pressed.
			view.categoryKeys        = levelEditor.GetCategoryKeys();

			audioService.SetUserPreferences(false, false);
			view.isVisible = true;
		}

		protected override void TearDown () {
			view.onSelectBrush      -= SelectBrush;
			view.onPlay             -= Play;
			view.onLevelSettings    -= LevelSettings;
			view.onClose            -= Close;
			view.onAdd              -= OnAdd;
			view.onSubtract         -= OnSubtract;
			view.onCycleBrush       -= CycleBrush;
            view.onCycleCategory    -= CycleCategory;
			view.onSetBrush         -= OnSetBrush;
			view.onSetCategory      -= OnSetCategory;
			
			tickService.onFrameUpdate -= OnFrameUpdate;

            // Matches the true dispatch that OnFrameUpdate makes after RefreshView, so input is
            // off once the HUD is gone.
            activateEditorInput.Dispatch (false);
		}

		public override void RefreshView () {
			// Uses the editor-specific sprite id when it is set, and otherwise falls back to the
			// brush's normal sprite id.
			var name  = !string.IsNullOrEmpty(levelEditor.currentBrush.editor_spriteId) ? levelEditor.currentBrush.editor_spriteId : levelEditor.currentBrush.spriteId;
            string eventLevelRange = EventLevelRange();
            view.SetEventLevelRange(eventLevelRange, GetEventLevelRangeItemList(eventLevelRange));
            view.SetBrush(name);

            // The view ignores keyboard shortcuts while isVisible is false; editor input is
            // scheduled to switch on half a second from now.
            view.isVisible = false;
			_activateTime  = Time.time + 0.5f;
            
            // A zero step wraps an out-of-range brushIndex back into range and pushes the sprite
            // to the view again.
            CycleBrush(0);
		}

        /// <summary>
        /// Encodes runs of consecutive event levels as 1-based "start,end" pairs joined by "|". For
        /// example, indexes [0,1,2,5,6] give "1," and then the gap 2→5 adds "3|6,", then "7", so
        /// the result is "1,3|6,7". A single index 4 gives "5,5".
        /// </summary>
        private string EventLevelRange()
        {
            string result = "";

            List<int> eventLevelOnline = new List<int>();

            // Sorts a copy of the ints, so the order of levelList's own list is left as it was.
            eventLevelOnline.AddRange(levelList.eventLevelOnline);

            eventLevelOnline.Sort(delegate (int a, int b) {
                return a.CompareTo(b);
            });

            // No event levels yields an empty string, which GetEventLevelRangeItemList turns into
            // an empty list.
            if (eventLevelOnline.Count == 0) {
                return "";
            }

            result = (eventLevelOnline[0] + 1) + ",";

            // Each gap larger than one closes the current run and opens the next; consecutive
            // indexes add nothing.
            for (int i = 0; i < eventLevelOnline.Count - 1; i++)
            {
                if (eventLevelOnline[i + 1] - eventLevelOnline[i] > 1)
                {
                    result += (eventLevelOnline[i] + 1) + "|" + (eventLevelOnline[i + 1] + 1) + ",";
                }
            }

            result += (eventLevelOnline[eventLevelOnline.Count - 1] + 1);

            return result;
        }

        /// <summary>
        /// Turns the range string from EventLevelRange into one entry per distinct activity id. For
        /// each run whose first level is an event level, it looks up the activity ids for that run
        /// and attaches each activity's level ranges from whichever config knows the id.
        /// </summary>
        private List < EventLevelRangesItem> GetEventLevelRangeItemList(string range) {

            Debug.Log("~~~~level range string = "+ range);

            List<EventLevelRangesItem> rangeItemList = new List<EventLevelRangesItem>();

            if (string.IsNullOrEmpty(range)) {
                return rangeItemList;
            }

            // Each piece is "start,end" for one run, so index 0 and 1 of the comma split exist for
            // strings built by EventLevelRange.
            string[] strConstellation = range.Split("|");

            foreach (var item in strConstellation)
            {
                var starStageNumInfo = item.Split(",");
                int startLevel = int.Parse(starStageNumInfo[0]);
                int endLevel = int.Parse(starStageNumInfo[1]);

                // IsEventLevel takes a zero-based index, hence the minus one; runs whose first
                // level fails this test are skipped entirely.
                if (LevelType.IsEventLevel((int.Parse(starStageNumInfo[0])-1))) {

                    var activityIds = activityConfig.GetActivityIdByLevelIdList(int.Parse(starStageNumInfo[0]), int.Parse(starStageNumInfo[1]));

                    foreach (int id in activityIds)
                    {
                        int currentId = id;
                        // An id of 0 from activityConfig falls back to newActivityConfigList,
                        // looked up by the run's first level.
                        if (id == 0) {
                            currentId = newActivityConfigList.GetActivityIdByLevelId(int.Parse(starStageNumInfo[0]));
                        }

                        if (currentId == 0) {
                            Debug.LogError("!!!error, level not in activity config. level id = "+ starStageNumInfo[0]);
                        }

                        // Ranges come from activityConfig when newActivityConfigList lacks the id,
                        // and from newActivityConfigList otherwise. In both branches an id already
                        // in the list, compared as a decimal string, is not added again.
                        if (!newActivityConfigList.IsHasActivityId(currentId))
                        {
                            bool isHas = false;
                            foreach (EventLevelRangesItem rangeItem in rangeItemList)
                            {
                                if (rangeItem.activityId == currentId.ToString())
                                {
                                    isHas = true;
                                }
                            }
                            if (!isHas)
                            {
                                var rangeItem = new EventLevelRangesItem(currentId);
                                rangeItem.ranges = activityConfig.GetLevelRangeByActivityId(currentId);

                                rangeItemList.Add(rangeItem);
                            }
                        }
                        else
                        {
                            bool isHas = false;
                            foreach (EventLevelRangesItem rangeItem in rangeItemList)
                            {
                                if (rangeItem.activityId == currentId.ToString())
                                {
                                    isHas = true;
                                }
                            }
                            if (!isHas)
                            {
                                var rangeItem = new EventLevelRangesItem(currentId);
                                rangeItem.ranges = newActivityConfigList.GetLevelRangeByActivityId(currentId);

                                rangeItemList.Add(rangeItem);
                            }
                        }
                    }
                }

            }

            return rangeItemList;
        }

		/// <summary>
		/// Order matters: the editor is deactivated and the settings and objectives are saved
		/// before the running game is removed and a restart is requested.
		/// </summary>
		void Play () {
			levelEditor.isActive = false;
			
			saveLevelSettingsSignal.Dispatch();
            updateItemObjectives.Dispatch(false);

			removeGame.Dispatch();

            managedViewEvent.Dispatch("!RestartCleanup");

            // Mini levels restart through their own view event; every other level type uses the
            // standard restart.
            if (LevelType.GetLevelType(levelList.currentLevelIndex) == LevelType.TypeID.Mini)
            {
                managedViewEvent.Dispatch("!MiniRestart");
            } else {
                managedViewEvent.Dispatch("!Restart");
            }
		}

		void SelectBrush () {
            managedViewEvent.Dispatch("!SelectBrush");
		}

		void LevelSettings () {
            managedViewEvent.Dispatch("!ShowLevelSettings");
		}

		/// <summary>
		/// Saving dispatches the settings, objectives, disk-write and config-refresh signals;
		/// discarding only refreshes the config. Both then remove the game and close the editor.
		/// </summary>
		void Close (bool saveChanges, string eventLevelString) {
            // Clearing here means the list handed to writeLevelsToDisk below is empty.
            eventLevelOnline.Clear();

            if (saveChanges)
            {
				saveLevelSettingsSignal.Dispatch();
				updateItemObjectives.Dispatch(false);

                writeLevelsToDisk.Dispatch(eventLevelOnline);

                refreshConfig.Dispatch();
            } else {
                refreshConfig.Dispatch();
            }

            removeGame.Dispatch();

            managedViewEvent.Dispatch("!CloseEditor");
		}

		void OnAdd () {
			CycleBrush (1);
		}

		void OnSubtract () {
			CycleBrush (-1);
		}

		/// <summary>
		/// Fires at most once per arming, because resetting to float.MaxValue stops later frames
		/// from dispatching again.
		/// </summary>
		void OnFrameUpdate (float time) {
			if (Time.time > _activateTime) {
				activateEditorInput.Dispatch (true);
				view.isVisible = true;
				_activateTime = float.MaxValue;
			}
		}

        /// <summary>
        /// Steps the brush and wraps at both ends, then shows the new sprite. With four brushes,
        /// index 3 plus 1 becomes 0, and index 0 minus 1 becomes 3.
        /// </summary>
        void CycleBrush(int dir) {
            var maxIndex = levelEditor.brushCategory.types.Length - 1;
            levelEditor.brushIndex += dir;
            if (levelEditor.brushIndex < 0) {
                levelEditor.brushIndex = maxIndex;
            } else if (levelEditor.brushIndex > maxIndex) {
                levelEditor.brushIndex = 0;
            }
            var name = !string.IsNullOrEmpty(levelEditor.currentBrush.editor_spriteId) ? levelEditor.currentBrush.editor_spriteId : levelEditor.currentBrush.spriteId;
            view.SetBrush(name);
        }
       
        /// <summary>
        /// Clamps rather than wraps; a value of 9 with five brushes gives 4.
        /// </summary>
        void OnSetBrush(int value) {
            var maxIndex = levelEditor.brushCategory.types.Length - 1;
            levelEditor.brushIndex = Mathf.Clamp(value, 0, maxIndex);
        }

		/// <summary>
		/// Clamps at the first and last category without wrapping, then sets brushIndex from
		/// brushCategory.startIndex.
		/// </summary>
		void CycleCategory(int dir) {
			var maxIndex = levelEditor.brushCategories.Count - 1;
			levelEditor.categoryIndex = Mathf.Clamp(levelEditor.categoryIndex + dir, 0, maxIndex);
			levelEditor.brushIndex = levelEditor.brushCategory.startIndex;
		}
       
        /// <summary>
        /// Pressing the key of the category already selected steps to the next brush instead,
        /// wrapping at the end.
        /// </summary>
        void OnSetCategory(int index) {
            if (index != levelEditor.categoryIndex) {
                var maxIndex = levelEditor.brushCategories.Count - 1;
                levelEditor.categoryIndex = Mathf.Clamp(index, 0, maxIndex);
                levelEditor.brushIndex = levelEditor.brushCategory.startIndex;
            } else {
                CycleBrush(1);
            }
        }
	}
}
