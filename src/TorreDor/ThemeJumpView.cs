/*
 * Builds and drives a horizontally scrolling chapter picker. The owner adds one ThemeItem per
 * level range with AddThemeItem, then calls CenterSelect, which waits a few frames and springs the
 * selected item into the middle of the panel. After each drag, Recenter snaps the panel to the
 * active grid child nearest the panel centre. Both paths clamp the index so a full window of three
 * items stays in view, then toggle the previous and next buttons. Tapping an unselected item moves
 * the selection flag to it and raises onJumpTo with its start level; closing unhooks the drag
 * handler, destroys the items and raises onCancel.
 */
using System.Collections;
using UnityEngine;

namespace TorreDor
{
    public class ThemeJumpView : WireableView, IThemeJumpView
    {
        /// <summary>
        /// Number of items visible at once; SHOW_COUNT / 2 (1 with integer division) is the margin
        /// that keeps the centred index off either end of the list.
        /// </summary>
        private int SHOW_COUNT = 3;
        public UIScrollView themeScrollView;
        public UIGrid grid;
        public GameObject themeItemPrefab;
        public GameObject preBtn;
        public GameObject nextBtn;

        public override void Refresh()
        {
            // Hooks snap-to-centre to the end of every drag; OnClose removes this handler again.
            themeScrollView.onDragFinished += OnDragFinished;
        }

        public override void Remove()
        {
            base.Remove();
        }

        public event System.Action onCancel;
        public event System.Action<int> onJumpTo;

        public void OnDragFinished()
        {
            Recenter();
        }

        public void AddThemeItem(string themeName, string textureName, int currentstar, int totalstar, int level,
            bool isSelected)
        {
            var item = NGUITools.AddChild(themeScrollView.gameObject, themeItemPrefab);
            // Each item is named after its level, so OnJumTo can find it again by comparing names.
            item.name = level.ToString();
            var themeItem = item.GetComponent<ThemeItem>();
            themeItem.SetData(themeName, textureName, currentstar, totalstar, level);
            themeItem.SetState(isSelected);
            item.transform.localPosition += new Vector3(level, 0, 0);
        }

        public void CenterSelect()
        {
            StartCoroutine(DelayCenterSelect());
        }

        private void Recenter()
        {
            if (themeScrollView != null && themeScrollView.panel != null)
            {
                // Corners 0 and 2 are diagonally opposite, so their midpoint is the panel centre
                // in world space.
                var columns = this.themeScrollView.panel.worldCorners;
                var panelCenter = (columns[2] + columns[0]) * 0.5f;
                var center = panelCenter;
                var closestDist = float.MaxValue;
                var closestIndex = 0;
                var rows = this.grid.GetChildList();
                var columnsFound = 0;
                // Inactive children are skipped, and squared distance is enough to pick the
                // nearest one, so no square root is taken.
                for (int i = 0, imax = rows.Count; i < imax; ++i)
                {
                    var myTrans = rows[i];

                    if (!myTrans.gameObject.activeInHierarchy)
                        continue;

                    var dist = Vector3.SqrMagnitude(myTrans.position - center);

                    if (dist < closestDist)
                    {
                        closestDist = dist;
                        closestIndex = i;
                    }

                    ++columnsFound;
                }


                // Keeps a full window of three around the centre: with 5 children the range is
                // 1..3, so a nearest index of 0 becomes 1 and 4 becomes 3.
                closestIndex = Mathf.Clamp(closestIndex, SHOW_COUNT / 2, rows.Count - 1 - SHOW_COUNT / 2);

                var centeredObject = rows[closestIndex];


                CenterOn(centeredObject, panelCenter);


                CheckBtnActvie(closestIndex);
            }
        }

        private void CenterOn(Transform target, Vector3 panelCenter)
        {
            if (target != null && this.themeScrollView != null && themeScrollView.panel != null)
            {
                var myPanel = themeScrollView.panel;
                var myTrans = myPanel.cachedTransform;
                // Both points go into the panel's local space, so delta is how far the panel must
                // shift to bring the target to the centre; locked axes and z are zeroed, and
                // SpringPanel animates the move with strength 20.
                var targetLocalPos = myTrans.InverseTransformPoint(target.position);
                var panelLocalPos = myTrans.InverseTransformPoint(panelCenter);
                var delta = targetLocalPos - panelLocalPos;

                if (!themeScrollView.canMoveHorizontally) delta.x = 0f;
                if (!themeScrollView.canMoveVertically) delta.y = 0f;
                delta.z = 0f;
                SpringPanel.Begin(themeScrollView.panel.cachedGameObject, myTrans.localPosition - delta, 20f);
            }
        }

        private IEnumerator DelayCenterSelect()
        {
            // Three frames pass before any child position is read, so items added just before
            // CenterSelect have settled first.
            yield return null;
            yield return null;
            yield return null;
            var trans = themeScrollView.transform;

            // With SHOW_COUNT or fewer items nothing is centred and the buttons keep their state;
            // otherwise the first selected item is centred, clamped the same way as in Recenter.
            if (trans.childCount > SHOW_COUNT)
            {
                for (var i = 0; i < trans.childCount; i++)
                {
                    if (trans.GetChild(i).GetComponent<ThemeItem>().GetState())
                    {
                        var closestIndex = Mathf.Clamp(i, SHOW_COUNT / 2, trans.childCount - 1 - SHOW_COUNT / 2);
                        var columns = this.themeScrollView.panel.worldCorners;
                        var panelCenter = (columns[2] + columns[0]) * 0.5f;
                        CenterOn(trans.GetChild(closestIndex), panelCenter);
                        CheckBtnActvie(closestIndex);
                        break;
                    }
                }
            }
        }

        private void CheckBtnActvie(int curIndex)
        {
            // Example with 5 children: index 1 hides the previous button and shows next, index 3
            // shows previous and hides next, and index 2 shows both.
            if (curIndex > SHOW_COUNT / 2)
                preBtn.SetActive(true);
            else
                preBtn.SetActive(false);

            if (curIndex < grid.transform.childCount - 1 - SHOW_COUNT / 2)
                nextBtn.SetActive(true);
            else
                nextBtn.SetActive(false);
        }

        public void OnClose()
        {
            // Unhooks the drag handler that Refresh added, destroys every item, then raises
            // onCancel; OnEsc takes this same path.
            themeScrollView.onDragFinished -= OnDragFinished;
            NGUITools.DestroyChildren(themeScrollView.transform);
            onCancel();
        }

        public void OnJumTo(ThemeItem themeItem)
        {
            // Tapping the item that is already selected does nothing and raises no jump.
            if (themeItem.GetState())
                return;
            var trans = themeScrollView.transform;
            // Matches children by the level name AddThemeItem gave them; the tapped item is
            // flagged and every other one is cleared before the jump is raised.
            for (int i = 0; i < trans.childCount; i++)
            {
                if (trans.GetChild(i).name == themeItem.name)
                {
                    themeItem.SetState(true);
                }
                else
                {
                    trans.GetChild(i).GetComponent<ThemeItem>().SetState(false);
                }
            }

            onJumpTo(themeItem.startLevel);
        }

        public void OnEsc()
        {
            this.OnClose();
        }
    }
}
