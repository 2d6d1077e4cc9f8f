/*
 * The app link activity screen: a list with one entry per app link config; entering an entry
 * raises onEventIn with its id, the close button (and escape) raise onClose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class AppLinkActivityView : WireableView, IAppLinkActivityView
    {
        public event Action onClose;
        public event Action<int> onEventIn;

        public UIGrid grid;

        /// <summary>
        /// The entry copied for each config; kept hidden itself.
        /// </summary>
        public AppLinkActivityItem itemTemplate;

        public void RefreshItems(List<AppLinkConfig> configs, bool isJp)
        {
            NGUITools.SetActive(itemTemplate.gameObject, false);
            for (int i = grid.transform.childCount - 1; i >= 0; i--)
            {
                Transform child = grid.transform.GetChild(i);
                if (child != itemTemplate.transform)
                {
                    Destroy(child.gameObject);
                }
            }
            foreach (AppLinkConfig config in configs)
            {
                GameObject go = NGUITools.AddChild(grid.gameObject, itemTemplate.gameObject);
                NGUITools.SetActive(go, true);
                go.GetComponent<AppLinkActivityItem>().Set(config, isJp, OnEventIn);
            }
            grid.Reposition();
        }

        private void OnEventIn(int id)
        {
            if (LockUI() && onEventIn != null)
            {
                onEventIn(id);
            }
        }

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
