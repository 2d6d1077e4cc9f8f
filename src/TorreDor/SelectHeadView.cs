/*
 * The head choice: one entry per head (SelectHeadItem, copied from the template), the current head
 * marked. Tapping an entry marks it; the confirm button raises onConfirm with the marked head, the
 * close button (and escape) raise onClose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class SelectHeadView : WireableView, ISelectHeadView
    {
        public event Action onClose;
        public event Action<int> onConfirm;

        public UILabel askLabel;
        public UILabel confirmLabel;
        public UIGrid grid;

        /// <summary>
        /// The entry copied for each head; kept hidden itself.
        /// </summary>
        public SelectHeadItem itemTemplate;

        /// <summary>
        /// The entries made by the last InitHeads, kept so a later call can destroy them before
        /// building anew.
        /// </summary>
        private readonly List<SelectHeadItem> _items = new List<SelectHeadItem>();

        public IAudioService audioService { get; set; }

        public int userHeadID { get; set; }

        public string askText
        {
            set { askLabel.text = value; }
        }

        public string selectAllText
        {
            set { confirmLabel.text = value; }
        }

        public void InitHeads(List<HeadData> heads, IImageCachingService imageCache)
        {
            // The template itself stays hidden; only the copies are switched on, one by one.
            NGUITools.SetActive(itemTemplate.gameObject, false);
            // Destroying the earlier entries first keeps a reopened screen from showing
            // duplicates.
            foreach (SelectHeadItem item in _items)
            {
                Destroy(item.gameObject);
            }
            _items.Clear();
            foreach (HeadData head in heads)
            {
                GameObject go = NGUITools.AddChild(grid.gameObject, itemTemplate.gameObject);
                NGUITools.SetActive(go, true);
                SelectHeadItem item = go.GetComponent<SelectHeadItem>();
                item.Set(head, OnSelect);
                // Only the entry matching userHeadID starts marked: with heads 1, 2 and 3 and
                // userHeadID 2, just entry 2 shows the mark. If no id matches, none is marked.
                item.SetSelected(head.id == userHeadID);
                _items.Add(item);
            }
            // Reposition runs once, after all entries are added, to lay out the grid.
            grid.Reposition();
        }

        private void OnSelect(SelectHeadItem selected)
        {
            if (audioService != null)
            {
                audioService.Play(AudioId.NeutralButton, true);
            }
            // userHeadID follows the last tap, so confirm sends the tapped head; with no tap it
            // sends the id the mediator set, the current head.
            userHeadID = selected.head.id;
            // Clearing every other mark keeps exactly one entry marked.
            foreach (SelectHeadItem item in _items)
            {
                item.SetSelected(item == selected);
            }
        }

        public void OnConfirm()
        {
            if (LockUI() && onConfirm != null)
            {
                onConfirm(userHeadID);
            }
        }

        /// <summary>
        /// Escape goes through OnClose and so through the same LockUI check.
        /// </summary>
        public void OnEsc()
        {
            OnClose();
        }

        public void OnClose()
        {
            if (LockUI() && onClose != null)
            {
                onClose();
            }
        }
    }
}
