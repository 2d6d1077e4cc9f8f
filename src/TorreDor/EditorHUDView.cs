/*
 * Turns NGUI button callbacks and keyboard input into events for the HUD mediator, and shows the
 * brush sprite and event-level range string it is given. Update polls keys only while isVisible is
 * true: arrows cycle brushes and categories, Space selects, the shortcut keys set brush indexes,
 * and categoryKeys jump to categories. Every event starts with an empty handler, so raising one
 * with no subscribers doesn't fail on null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TorreDor {
	public class EditorHUDView: WireableView, IEditorHUDView {
		public EditorBrush brush;
        public UnityEngine.UI.InputField inputString;
        public List<EventLevelRangesItem> eventLevelRangeItemList;
		/// <summary>
		/// Array position is the brush index passed to onSetBrush, so Escape gives 0 and Alpha1
		/// through Alpha9 give 1 through 9.
		/// </summary>
		static KeyCode[] BRUSH_KEYBOARD_SHORTCUTS = {
            KeyCode.Escape,	
			// Brushes
			KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, 
			KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9,
		};

		
		public event Action      onSelectBrush       = () => { /* impl Action */ };
		public event Action      onPlay              = () => { /* impl Action */ };
        public event Action      onLevelSettings     = () => { /* impl Action */ };
		public event Action<bool, string>      onClose             = (bool a, string b) => { /* impl Action */ };
		public event Action      onAdd               = () => { /* impl Action */ };
		public event Action      onSubtract          = () => { /* impl Action */ };
		public event Action<int> onCycleBrush        = (int a) => { /* impl Action */ };
		public event Action<int> onCycleCategory     = (int a) => { /* impl Action */ };
		public event Action<int> onSetBrush          = (int a) => { /* impl Action */ };
		public event Action<int> onSetCategory       = (int a) => { /* impl Action */ };

		public IList<KeyCode> categoryKeys { private get; set; }
        public LevelSettingsView _settingsView { get; set; }
        public bool isVisible { get; set; }

        /// <summary>
        /// The string fills the input field, whose current text is passed back through onClose on
        /// save or discard.
        /// </summary>
        public void SetEventLevelRange(string range, List<EventLevelRangesItem> rangsList) {
            inputString.text = range;
            eventLevelRangeItemList = rangsList;
        }

		public void OnSelectBrush() {
            onSelectBrush();
        }
        public void OnPlay() {
            onPlay();
        }
        public void OnLevelSettings() {
            onLevelSettings();
        }
        public void OnDiscard() {
            onClose(false, inputString.text);
        }
        public void OnSave() {
            // Looks up the scene's LevelSettingsView before raising the save close event.
            _settingsView = GameObject.FindObjectOfType<LevelSettingsView>();
            onClose(true, inputString.text);
        }
        public void OnAdd() {
            onAdd();
        }
        public void OnSubtract() {
            onSubtract();
        }
        public void SetBrush (string spriteId) {
            brush.spriteId = spriteId;
        }
        void Update() {
            if (isVisible) {
                if (Input.GetKeyDown(KeyCode.LeftArrow))  
                    onCycleBrush.Invoke(-1);
                if (Input.GetKeyDown(KeyCode.RightArrow))
                    onCycleBrush.Invoke(1);
                if (Input.GetKeyDown(KeyCode.UpArrow))
                    onCycleCategory.Invoke(-1);
                if(Input.GetKeyDown(KeyCode.DownArrow))
                    onCycleCategory.Invoke(1);
                if (Input.GetKeyDown(KeyCode.Space))
                    OnSelectBrush();
                // Not stopped on a match, so several shortcut keys pressed in one frame each raise
                // onSetBrush, in array order.
                for(int i = 0; i < BRUSH_KEYBOARD_SHORTCUTS.Length; i++) {
                    if (Input.GetKeyDown(BRUSH_KEYBOARD_SHORTCUTS[i])) {
                        onSetBrush.Invoke(i);
                    }
                }
                // Stops at the first matching category key, which also ends this frame's Update.
                for(int i = 0, l = categoryKeys.Count; i < l; i++) {
                    if (Input.GetKeyDown(categoryKeys[i])) {
                        onSetCategory.Invoke(i);
                        return;
                    }
                }
            }
        }
	}
}
