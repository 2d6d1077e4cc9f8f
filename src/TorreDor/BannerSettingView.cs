/*
 * Connects the banner picker prefab to its mediator. The serialized PanelGrid and ItemModel are
 * copied into the interface properties the mediator reads. Each click handler passes a LockUI
 * guard before raising its event. RefreshBannerItems rebuilds the grid from the user's banners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TorreDor
{
    public class BannerSettingView : WireableView, IBannerSettingView
    {
        public UIGrid panelGrid { get; set; } = default!;

        public GameObject itemModel { get; set; } = default!;

        public int currentSelectItemIndex { get; set; } = default!;

        public event Action<BannerSettingItem> onClickBannerItem;

        public event Action onClickComfirm;

        public event Action onClickBack;

        public UIGrid PanelGrid = default!;

        public GameObject ItemModel = default!;

        public UIScrollView ScrollView = default!;

        void Awake()
        {
        }

        void OnEnable()
        {
            // Each time the panel is shown, the scroll view returns to its start position.
            ScrollView.ResetPosition();
        }

        public void OnClickBannerItem(BannerSettingItem item)
        {
            if (!LockUI(0.4f))
            {
                return;
            }

            onClickBannerItem?.Invoke(item);
        }

        public void OnClickComfirm()
        {
            if (!LockUI(0.4f))
            {
                return;
            }

            onClickComfirm?.Invoke();
        }

        public void OnClickBack()
        {
            if (!LockUI(0.4f))
            {
                return;
            }

            onClickBack?.Invoke();
        }

        public void RefreshBannerItems()
        {
            // The mediator reads panelGrid, so these copies must happen before any click or
            // confirm is handled.
            panelGrid = PanelGrid;
            itemModel = ItemModel;

            calmefen.UnityHelper.RemoveChildren(panelGrid.gameObject);
            
            IUser iUser = ModelInstance.Instance.user;

            // The selection restarts at -1 even though the current banner's flag is shown.
            // Confirming without a click therefore closes with no change.
            currentSelectItemIndex = -1;

            for (int i = 0; i < iUser.totalBanners.Count; i++)
            {
                BannerSettingItem settingItem = NGUITools.AddChild(panelGrid.gameObject, itemModel.gameObject).GetComponent<BannerSettingItem>();
                settingItem.bannerID = iUser.totalBanners[i];
                settingItem.selectedFlag.SetActive(iUser.currentBanner == settingItem.bannerID);
                settingItem.bg.mainTexture = calmefen.ResourcesEx.LoadResourcesOrLocal<Texture>("RankBanner/" + settingItem.bannerID);
                // Reposition below then lays the children out as a grid.
                settingItem.transform.localPosition = new Vector3(0, i, 0);
                settingItem.gameObject.SetActive(true);
            }

            panelGrid.Reposition();
            // Scrollbars are updated only after Reposition, once the children are in their final
            // places.
            ScrollView.UpdateScrollbars(true);
        }

        static bool ss = false;
    }
}
