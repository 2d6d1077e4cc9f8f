/*
 * Pages a strip of items horizontally under an NGUI panel. MoveRelative shifts the object's
 * position and shifts the panel's clip offset the opposite way, so the visible window stays fixed
 * while the content slides. Pages sit span_x apart, from start_offset_x down to end_offset_x,
 * which SetEndOffsetX derives from the item count. During a drag the strip follows the finger
 * inside that range. On release, or on Next or Pre, a target one page away from the snapped start
 * position is chosen. Update then eases toward the target, snaps onto it and marks the page in
 * indexGrid.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TorreDor {
    public class MypageScrollView :MonoBehaviour {
        public int start_offset_x;
        public int span_x;

        [HideInInspector]
        public int end_offset_x;
        public UIPanel mPanel;
        bool isDrag;
        Vector3 targetPos;
        Vector3 lastPos;
        public MypageIndexGrid indexGrid;

        public UIGrid itemGrid;
        public MyPage_UI_Item itemObj;

        public int divisor;

        public void SetEndOffsetX(int multi) {
            // Example: with span_x 600, start_offset_x 0 and multi 2, end_offset_x is -1200 and
            // the index grid gets 3 entries.
            end_offset_x = 0 - span_x * multi + start_offset_x;
            indexGrid.SetIndex(multi + 1);
        }

        public void Clear()
        {
            indexGrid.Clear();
            NGUITools.DestroyChildren(itemGrid.transform);
            itemGrid.repositionNow = true;
            transform.localPosition = new Vector3(start_offset_x, transform.localPosition.y, transform.localPosition.z);
            mPanel.clipOffset = new Vector2(start_offset_x, mPanel.clipOffset.y);
        }

        public void MoveRelative(Vector3 relative){
            transform.localPosition += relative;
            Vector2 v = mPanel.clipOffset;
            v.x -= relative.x;
            v.y -= relative.y;
            mPanel.clipOffset = v;
        }

        void Update() {

            if (!isDrag) {
                return;
            }

            // Each frame moves deltaTime*15 of the remaining distance, which eases out. Once
            // within 4 units the strip snaps exactly onto the target.
            if (Mathf.Abs (transform.localPosition.x - targetPos.x) > 4f) {
                var from = transform.localPosition;
                var to = Vector3.Lerp (from, targetPos, Time.deltaTime*15f);
                MoveRelative(to - from);
                return;
            }

            isDrag = false;
            MoveRelative(targetPos - transform.localPosition);

            // The page index is the rounded size of targetPos.x / span_x. For example, -1200 / 600
            // gives page 2.
            int index = Mathf.RoundToInt(Mathf.Abs(targetPos.x / span_x));
            indexGrid.Toggle(index);
        }

        void OnDrag(DragGesture dragGesture) {
            // Gestures are ignored while the strip is animating toward a target.
            if (isDrag) {
                return;
            }
            if (dragGesture.Phase == ContinuousGesturePhase.Started) {
                // Records the page-snapped start position and clears the page marker while
                // dragging.
                lastPos = new Vector3(NormalizeSpan(transform.localPosition.x,span_x), transform.localPosition.y, transform.localPosition.z);
                indexGrid.Toggle(-1);
                return;
            }

            if (dragGesture.Phase == ContinuousGesturePhase.Updated) {
                Vector3 dragMove = new Vector3 (dragGesture.DeltaMove.x, 0, 0);
                targetPos = transform.localPosition + dragMove;

                // A drag step that would leave the valid range is dropped entirely, not clamped.
                if (isPositionValid (targetPos)) {
                    MoveRelative (dragMove);
                }

            } else if (dragGesture.Phase == ContinuousGesturePhase.Ended) {
                var totalMovement = dragGesture.TotalMove.x;

                // Any nonzero total movement moves exactly one page in its direction, whatever the
                // distance. With zero movement, targetPos keeps the value it was last given.
                if (totalMovement < 0) {
                    targetPos = new Vector3 (lastPos.x - span_x, lastPos.y, lastPos.z);
                } else if (totalMovement > 0) {
                    targetPos = new Vector3 (lastPos.x + span_x, lastPos.y, lastPos.z);
                }

                if (!isPositionValid (targetPos)) {
                    targetPos = lastPos;
                }

                isDrag = true;
            }
        }

        public void Next()
        {
            // Next moves the content left, toward more negative x, which is a higher page index.
            MoveTo(-1);
        }

        public void Pre() {
            MoveTo(1);
        }

        void MoveTo(int direction) {
           // Reduces the direction to -1, 0 or 1, so one call moves at most one page.
           int d = 0;
            if (direction > 0) d = 1;
            else if (direction < 0) d = -1;

            lastPos = new Vector3(NormalizeSpan(transform.localPosition.x,span_x), transform.localPosition.y, transform.localPosition.z);
            indexGrid.Toggle(-1);
                targetPos = new Vector3(lastPos.x + d * span_x, lastPos.y, lastPos.z);

                if (!isPositionValid(targetPos)) {
                    targetPos = lastPos;
                }

                isDrag = true;
        }

        bool isPositionValid(Vector3 pos) {
            // The 0.5 tolerance keeps positions that are exactly on a bound valid despite float
            // rounding.
            if (pos.x <= start_offset_x + 0.5f && pos.x >= end_offset_x - 0.5f) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Positive x gives 0, and negative x rounds to the nearest multiple of span. For example,
        /// -650 with span 600 gives round(-1.08) * 600 = -600.
        /// </summary>
        float NormalizeSpan(float x,float span)
        {
            if (x > 0)
                x = 0;
            else if (x < 0)
                return Mathf.RoundToInt(x / span) * span;
                return 0;
        }

        public void SetItems(List<IAvatarItem> items,List<int> selectItems,int newID) {
            // The layout and offsets are set only when a UIGrid is found on this object or its
            // children.
            var parent = GetComponentInChildren<UIGrid>();
            if (parent != null) {
                // This overload fixes five items per page. The other overload uses the divisor
                // field.
                this.GetComponentInChildren<MypageScrollView>().SetEndOffsetX(GetItemMulti(items.Count, 5));
                for (var i = 0; i < items.Count; i++) {
                    var item = CreateItem(itemObj.gameObject);
                    parent.AddChild(item.transform);
                    item.transform.localScale = Vector3.one;

                    MyPage_UI_Item script = item.GetComponent<MyPage_UI_Item>();
                    script.SetItem(items[i].icon_name);
                    // An item is selected when its id is in selectItems. The item whose id equals
                    // newID also shows its NewTip.
                    if (selectItems.Contains(items[i].id)) {
                        script.SetState(MyPage_UI_Item.SelectState.Select);
                    }
                    else {
                        script.SetState(MyPage_UI_Item.SelectState.Unselect);
                    }
                    script.itemID = items[i].id;
                    if (script.itemID == newID) {
                        item.GetComponent<NewTip>().SetState(true);
                    }
                }
                parent.repositionNow = true;
            }
        }

        public void SetItems(List<KeyValuePair<int,string >> items, int selectItem,int newID) {
            var parent = GetComponentInChildren<UIGrid>();
            if (parent != null) {
                // Only the single item whose key equals selectItem is shown as selected.
                this.GetComponentInChildren<MypageScrollView>().SetEndOffsetX(GetItemMulti(items.Count, divisor));
                for (var i = 0; i < items.Count; i++) {
                    var item = CreateItem(itemObj.gameObject);
                    parent.AddChild(item.transform);
                    item.transform.localScale = Vector3.one;

                    MyPage_UI_Item script = item.GetComponent<MyPage_UI_Item>();
                    script.SetItem(items[i].Value);
                    if (items[i].Key == selectItem) {
                        script.SetState(MyPage_UI_Item.SelectState.Select);
                    }
                    else {
                        script.SetState(MyPage_UI_Item.SelectState.Unselect);
                    }
                    script.itemID = items[i].Key;
                    if (script.itemID == newID) {
                        item.GetComponent<NewTip>().SetState(true);
                    }
                }
                parent.repositionNow = true;
            }
        }

        /// <summary>
        /// Returns the page count minus one. For example, 10 items with divisor 5 give 1, 11 give
        /// 2, and 0 items give -1.
        /// </summary>
        int GetItemMulti(int num,int divisor) {
            if (num % divisor == 0) {
                return num / divisor - 1;
            } 
            return num / divisor ;
        }


        GameObject CreateItem(GameObject src) {
            var item = GameObject.Instantiate(src);
            return item;
        }

        public void ResetState() {
            // Marks every child of itemGrid as unselected.
            var children = itemGrid.GetChildList();
            for (var i = 0; i < children.Count; i++) {
                children[i].GetComponent<MyPage_UI_Item>().SetState(MyPage_UI_Item.SelectState.Unselect);
            }
        }
    }
}
