/*
 * Lists event-shop entries and forwards user actions to listeners. RefreshItems rebuilds one
 * EventShopItemView per item under the grid, restores the scroll position and publishes the
 * panel's clip rectangle as a global shader vector. mScrollViewOffset is the shared scroll state:
 * OnSelect saves the panel's clip offset, so a later RefreshItems scrolls back there, while
 * OnEnable, OnCancel and OnEsc reset it to the top.
 */
using System;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using UnityEngine;
using calmefen;

namespace TorreDor
{
	public class EventShopView : WireableView, IEventShopView
    {
        public UILabel currencyLabel;
        public UILabel tipsLabel;
        public List<EventShopItemView> itemViews;
        public UIScrollView mScrollView;
        public UIGrid mGrid;
        public GameObject EventShopItemViewPrefab;
        public UITexture currencyIcons;
        private Vector2 mScrollViewOffset;

        public string currencyNum { set { currencyLabel.text = value; } }
        public string tips { set { tipsLabel.text = value; } }

        private void Start()
        {
            ForIPhoneX();
        }

        public void ForIPhoneX()
        {
            var ratio = (float)Screen.height / Screen.width;
        }

        private void OnEnable()
        {
            mScrollViewOffset.y = 0;
        }

        /// <summary>
        /// Destroys the previous item objects first. Each new child gets a two-digit index prefix,
        /// so the third becomes 02_ followed by the prefab name.
        /// </summary>
        public void RefreshItems(List<IEventShopItem> arr)
        {
            itemViews.Clear();
            NGUITools.DestroyChildren(mGrid.transform);
            for (var i = 0; i < arr.Count; i++)
            {
                var itemGo = NGUITools.AddChild(mGrid.gameObject, EventShopItemViewPrefab);
                itemGo.name = i.ToString("00") + "_" + itemGo.name;
                var itemView = itemGo.GetComponent<EventShopItemView>();
                
                itemView.Init(arr[i]);

                itemViews.Add(itemView);
            }
            mGrid.Reposition();
            //刷新panel
            mScrollView.ResetPosition();
            // The offset is zeroed, then shifted by the negated saved y, which returns the list to
            // where it was at the last selection.
            mScrollView.panel.clipOffset = Vector2.zero;
            mScrollView.MoveRelative(new Vector3(0, -mScrollViewOffset.y, 0));

            Vector3 uLeft = new Vector3();
            Vector3 dRight = new Vector3();
            // finalClipRegion holds centre x, centre y, width and height. For centre (0,0) and
            // size 600x800, the corners are (-300,400) and (300,-400).
            uLeft.x = mScrollView.panel.finalClipRegion.x - mScrollView.panel.finalClipRegion.z / 2;
            uLeft.y = mScrollView.panel.finalClipRegion.y + mScrollView.panel.finalClipRegion.w / 2;
            dRight.x = mScrollView.panel.finalClipRegion.x + mScrollView.panel.finalClipRegion.z / 2;
            dRight.y = mScrollView.panel.finalClipRegion.y - mScrollView.panel.finalClipRegion.w / 2;

            // The corners are moved by the scroll view's local position, then scaled by the root's
            // x scale times that of the scroll view's third ancestor, which must exist. Before
            // being set as clipRange, they are shifted by 2000 on x and z.
            var clipData = new Vector4(uLeft.x + mScrollView.transform.localPosition.x ,
                                                    uLeft.y + mScrollView.transform.localPosition.y,
                                                    dRight.x + mScrollView.transform.localPosition.x,
                                                    dRight.y + mScrollView.transform.localPosition.y
                                                    );

            clipData = mScrollView.transform.root.localScale.x * mScrollView.transform.parent.parent.parent.localScale.x * clipData;
            clipData = new Vector4(2000, 0, 2000, 0) + clipData;

            Shader.SetGlobalVector("clipRange", clipData);
        }

        //刷新货币icon
        public void RefreshCurrencyIcons(string icon)
        {
            Texture2D image = ResourcesEx.LoadResourcesOrLocal<Texture2D>("Materials/event_huobi/" + icon);
            currencyIcons.mainTexture = image;
        }

        public event Action<int> onSelect;

        public event Action onCancel;

        public event Action<EventShopItemView> onClickTis;

        /// <summary>
        /// Input is locked for 0.4 seconds even when no listener exists. With a listener, it resets
        /// the saved scroll, closes the tips through this object's EventShopItemTips and raises
        /// onCancel. OnEsc does the same without the lock.
        /// </summary>
        public void OnCancel()
        {
            NGUIMask.CurrentInstance.LockUI(.4F);
            if (onCancel != null)
            {
                mScrollViewOffset.y = 0;
                transform.GetComponent<EventShopItemTips>().OnClickCloseTips();
                onCancel();
            }
        }

        public void OnEsc()
        {
            if (onCancel != null)
            {
                mScrollViewOffset.y = 0;
                transform.GetComponent<EventShopItemTips>().OnClickCloseTips();
                onCancel();
            }
        }

        public void OnSelect(EventShopItemView itemView)
        {
            // Input is locked for 0.8 seconds before the listener check.
            NGUIMask.CurrentInstance.LockUI(.8F);
            if (onSelect != null)
            {
                mScrollViewOffset = mScrollView.panel.clipOffset;
                onSelect(itemView.eventshopId);
            }
        }

        public void OnClickTips(EventShopItemView itemView)
        {
            if (onClickTis != null)
            {
                onClickTis(itemView);
            }
        }

        private void OnDestroy()
        {
        }
    }
}
