/*
 * Contract for a wireable, mediated banner picker. It exposes its UIGrid, a template GameObject
 * and the selected index, raises item click, confirm and back events, and rebuilds through
 * RefreshBannerItems.
 */
using System;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
    public interface IBannerSettingView : IWireableView, IMediatableView
    {
        UIGrid panelGrid { get; set; }
        GameObject itemModel { get; set; }
        int currentSelectItemIndex { get; set; }

        event Action<BannerSettingItem> onClickBannerItem;
        event Action onClickComfirm;
        event Action onClickBack;

        void RefreshBannerItems();
    }
}
