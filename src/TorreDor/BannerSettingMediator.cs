/*
 * Handles the banner picker. The view builds one item per owned banner, and a click moves the
 * selected flag and records the index on the view. Confirm maps that index to a grid child, stores
 * its bannerID as the user's current banner, saves, announces it through rankBannerSet and closes.
 * Back closes with no change.
 */
using Alsanor.Foundation.Json;
using UnityEngine;

namespace TorreDor
{
    public class BannerSettingMediator : ManagedMediator<IBannerSettingView>
    {
        [Inject]
        public RankBannerSetSignal rankBannerSet { get; set; }

        protected override void OnEsc()
        {
            base.OnEsc();
        }

        protected override void WireUp()
        {
            view.onClickBannerItem += OnClickBannerItem;
            view.onClickBack += OnClickBack;
            view.onClickComfirm += OnClickComfirm;
        }

        protected override void TearDown()
        {
            view.onClickBannerItem -= OnClickBannerItem;
            view.onClickBack -= OnClickBack;
            view.onClickComfirm -= OnClickComfirm;
        }

        public override void RefreshView()
        {
            base.RefreshView();
            view.RefreshBannerItems();
        }

        private void OnClickBannerItem(BannerSettingItem item)
        {
            int targetIndex = -1;
            // The recorded index is the item's position among these components. OnClickComfirm
            // reads it back with transform.GetChild, so both orders must match.
            var kids = view.panelGrid.gameObject.GetComponentsInChildren<BannerSettingItem>();
            for (int i = kids.Length - 1; i >= 0; i--)
            {
                if (kids[i].gameObject == item.gameObject)
                {
                    targetIndex = i;
                }

                // Every flag is cleared, including the clicked one, and only the clicked item's
                // flag is turned on again below.
                kids[i].selectedFlag.SetActive(false);
            }

            if (targetIndex >= 0)
            {
                view.currentSelectItemIndex = targetIndex;
                item.selectedFlag.SetActive(true);
            }
        }

        private void OnClickComfirm()
        {
            // An index of -1 (nothing clicked since the list was built) closes without saving. So
            // does an index past the banner count, such as 3 with three banners.
            if (view.currentSelectItemIndex < 0 || view.currentSelectItemIndex > ModelInstance.Instance.user.totalBanners.Count - 1)
            {
                managedViewEvent.Dispatch("!Cancel");
                return;
            }

            // When the grid has fewer children than the index, the popup stays open and only logs
            // an error.
            if (view.currentSelectItemIndex > view.panelGrid.transform.childCount - 1)
            {
                Debug.LogError("out of grid child range currentSelectItemIndex=" + view.currentSelectItemIndex);
                return;
            }

            ModelInstance.Instance.user.currentBanner = view.panelGrid.transform.GetChild(view.currentSelectItemIndex).GetComponent<BannerSettingItem>().bannerID;
            ModelInstance.Instance.saveUser.Dispatch(true);
            rankBannerSet.Dispatch(ModelInstance.Instance.user.currentBanner);
            managedViewEvent.Dispatch("!Cancel");
        }

        private void OnClickBack()
        {
            managedViewEvent.Dispatch("!Cancel");
        }
    }
}
