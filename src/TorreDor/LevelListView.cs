/*
 * Shows the level list as a recycled NGUI scroll list. UILoopDrag keeps mDisplayCount
 * LevelListItem rows and calls ItemDragChange to rebind a row to another entry of levelList as the
 * list scrolls. AddItemLoop and GoToLevel build the rows from a start entry, CleanUp removes them,
 * and SetSelectedItem highlights the row holding a given data index. Button and row clicks go to
 * the mediator as events, and Update pages the view and reports level hotkeys while isVisible is
 * true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor {
	public class LevelListView: WireableView, ILevelListView {
		
		public event Action<int> onSelected = (int a) => { /* impl Action */};
		public event Action      onDelete   = () => { /* impl Action */};
		public event Action      onNew      = () => { /* impl Action */};
		public event Action      onClone    = () => { /* impl Action */};
		public event Action      onUp       = () => { /* impl Action */};
		public event Action      onDown     = () => { /* impl Action */};
        public event Action<int> onGoTo     = null;
        public event Action      onTriggerLevelAction = null;
        public event Action<KeyCode> onLevelKey = null;
        public HashSet<KeyCode> levelKeys { private get; set; }
        public bool isVisible { get; set; }

		public UIScrollView    scrollView;
		public UIGrid          grid;
		public UILoopDrag 	   uiLoopDrag;
		/// <summary>
		/// Holds only the rows currently built, not one per level; CleanUp empties it.
		/// </summary>
		private List<LevelListItem> _displayedItems = new List<LevelListItem>();
		public LevelListItem   itemPrefab;
		public int  spacing;
		public int 	itemsXOffset;
		private const int itemsYOffset = 840;

		private int _iPrevSelectIndex = -1;


		/// <summary>
		/// Creates a row under the grid and links its drag to the scroll view. Title is set before
		/// level, so the label reads "number   name".
		/// </summary>
		public void AddItem (int index, string title, int levelNum) {
			GameObject child = NGUITools.AddChild (grid.gameObject, itemPrefab.gameObject);
			child.name = index.ToString();
			child.GetComponent<UIDragScrollView>().scrollView = scrollView;
			var item = child.GetComponent<LevelListItem>();
			item.index = index;
			item.title = title;
            item.level = levelNum;
			item.onSelected += OnSelected;
			_displayedItems.Add(item);
		}

        public UILabel goLevel;
        IList<ILevel> levelList;
		/// <summary>
		/// Builds rows for the first mDisplayCount entries and starts the loop at entry 0; the list
		/// is kept for later rebinding.
		/// </summary>
		public void AddItemLoop (IList<ILevel> list) {
            levelList = list;
            for (int i = 0; i < uiLoopDrag.mDisplayCount && i < levelList.Count; i++)
            {
                AddItem(i, levelList[i].name, levelList[i].levelNum);
            }

			uiLoopDrag.Init(_displayedItems, levelList.Count, 0);
            uiLoopDrag.onItemDragChange = ItemDragChange;
            scrollView.ResetPosition();
        }

        /// <summary>
        /// Rebinds a recycled row. Unsubscribing before subscribing keeps one OnSelected handler
        /// per row, and an index past the end leaves the row unchanged.
        /// </summary>
        void ItemDragChange(GameObject parent, LevelListItem item, int dataIndex)
        {
            Debug.Log("~~~~change");
            if (item == null)
            {
                return;
            }
            if (dataIndex >= levelList.Count)
            {
                return;
            }

            item.onSelected -= OnSelected;
            item.index = dataIndex;
            item.title = levelList[dataIndex].name;
            item.level = levelList[dataIndex].levelNum;
            item.onSelected += OnSelected;
            // The row now shows a different entry, so any highlight it carried is cleared.
            item.isSelected = false;
        }

		/// <summary>
		/// Unsubscribes each row before the objects are destroyed, then empties the list so later
		/// lookups find no old rows.
		/// </summary>
		public void CleanUp () {
			for(int i = 0; i < _displayedItems.Count; i++) {
				// remove callbacks
				_displayedItems[i].onSelected -= OnSelected;
			}
			_displayedItems.Clear();
			NGUITools.DestroyChildren(uiLoopDrag.transform);

            scrollView.ResetPosition();
        }

        void OnSelected(int index) {
            onSelected(index);
        }

        public void OnDelete() {
            onDelete();
        }

        public void OnNew() {
            onNew();
        }

        public void OnClone() {
            onClone();
        }

        public void OnUp() {
            onUp();
        }

        public void OnDown() {
            onDown();
        }

        /// <summary>
        /// Rebuilds the rows so they start at the level whose number was typed. The number is
        /// matched against levelNum, and the list position found becomes the first data index.
        /// </summary>
        public void GoToLevel() {
            bool isFound = false;
            int index = 0;
            if (!string.IsNullOrEmpty(goLevel.text))
            {
                CleanUp();
                int level = int.Parse(goLevel.text);
                index = level;
                for (int i = 0; i < levelList.Count; i++)
                {
                    if (levelList[i].levelNum == level)
                    {
                        isFound = true;
                        level = i;
                        break;
                    }
                }
                // An unknown number starts the list at entry 0.
                if (!isFound) {
                    Debug.LogError("~~~not found level id = "+index);
                    level = 0;
                }
                
                // Stops at the end of levelList: entry 24 of 30 with 8 display rows builds rows 24
                // to 29.
                for (int i = 0; i < uiLoopDrag.mDisplayCount && level + i < levelList.Count; i++)
                {
                    AddItem(level + i, levelList[level + i].name, levelList[level + i].levelNum);
                }
                uiLoopDrag.Init(_displayedItems, levelList.Count, level);
                uiLoopDrag.onItemDragChange = ItemDragChange;
                scrollView.ResetPosition();


            }
        }
        void Goto(int index) {
            UIPanel panel = scrollView.GetComponent<UIPanel>();

            Vector3 pos = transform.localPosition;
            scrollView.transform.localPosition = new Vector3(pos.x, (209 * index - 940), pos.z);

            panel.clipOffset = new Vector2(panel.clipOffset.x, - scrollView.transform.localPosition.y - 80);

            if (index < 9)
            {
                scrollView.ResetPosition();
            }
        }

        /// <summary>
        /// Scrolls ten units per step of dir.
        /// </summary>
        public void UpdateScrollView(int dir) {
            scrollView.Scroll(dir * 10);
        }

        /// <summary>
        /// Clears the previous highlight, then marks the row whose data index matches; if no built
        /// row holds it, the first built row gets the flag.
        /// </summary>
        public void SetSelectedItem(int index, bool isSelected) {
            _resetSelect();
            _iPrevSelectIndex = index;
            LevelListItem bestItem = _displayedItems[0];
            for(int i = 0; i < _displayedItems.Count; i++) {
                if(_displayedItems[i].index == index) {
                    bestItem = _displayedItems[i];
                    break;
                }
            }
            bestItem.isSelected = isSelected;
        }

        public void TriggerLevelAction() {
            // This event starts as null, unlike the button events, so it is checked before being
            // raised.
            if (onTriggerLevelAction != null) {
                onTriggerLevelAction();
            }
        }

        void _resetSelect() {
            // Clears the highlight on every built row.
            for (int i = 0; i < _displayedItems.Count; i++) {
                _displayedItems[i].isSelected = false;
            }
        }

        void Update() {
            if (isVisible) {
                // Pages by 0.65 of the built row count, so 10 rows scroll by 6.5.
                float _iScrollCount = _displayedItems.Count*0.65f;
                if (Input.GetKeyDown(KeyCode.PageUp)) {
                    scrollView.Scroll(_iScrollCount);
                }
                if (Input.GetKeyDown(KeyCode.PageDown)) {
                    scrollView.Scroll(-_iScrollCount);
                }
                // The first pressed hotkey is reported and ends this frame's Update.
                foreach(KeyCode key in levelKeys) {
                    if (Input.GetKeyDown(key)) {
                        onLevelKey(key);
                        return;
                    }
                }
            }
        }
	}

}
