/*
 * Recycles a fixed set of rows (mDisplayCount) over a longer list in a vertical NGUI scroll view.
 * Init takes the rows, the length of the list and the list entry the first row shows, and lays the
 * rows out itemHeight apart. As the scroll view is dragged, the rows are moved along so that they
 * always cover the visible part of the list, and onItemDragChange is called for each row that then
 * shows another entry (this object, the row, the new entry's index).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class UILoopDrag : MonoBehaviour
    {
        public int mDisplayCount = 8;
        public float itemHeight = 100f;
        public UIScrollView scrollView;

        public Action<GameObject, LevelListItem, int> onItemDragChange;

        private readonly List<LevelListItem> _items = new List<LevelListItem>();
        private int _dataCount;
        private int _startIndex;
        private int _firstIndex;
        private float _startY;

        public void Init(List<LevelListItem> items, int dataCount, int startIndex)
        {
            _items.Clear();
            _items.AddRange(items);
            _dataCount = dataCount;
            _startIndex = startIndex;
            _firstIndex = startIndex;
            _startY = scrollView != null ? scrollView.transform.localPosition.y : 0f;
            for (int i = 0; i < _items.Count; i++)
            {
                Place(_items[i], i);
            }
        }

        void LateUpdate()
        {
            if (_items.Count == 0 || scrollView == null)
            {
                return;
            }
            float scrolled = scrollView.transform.localPosition.y - _startY;
            int first = _startIndex + Mathf.FloorToInt(scrolled / itemHeight);
            first = Mathf.Clamp(first, 0, Mathf.Max(_startIndex, _dataCount - _items.Count));
            if (first == _firstIndex)
            {
                return;
            }
            _firstIndex = first;
            for (int i = 0; i < _items.Count; i++)
            {
                LevelListItem item = _items[i];
                if (item == null)
                {
                    continue;
                }
                Place(item, first - _startIndex + i);
                if (onItemDragChange != null)
                {
                    onItemDragChange(gameObject, item, first + i);
                }
            }
        }

        private void Place(LevelListItem item, int row)
        {
            if (item == null)
            {
                return;
            }
            Vector3 pos = item.transform.localPosition;
            pos.y = -row * itemHeight;
            item.transform.localPosition = pos;
        }
    }
}
