/*
 * Contract for the diamond package shop. Items come from GetShopItemClone and are cleared, added,
 * then laid out again with RefreshGridLayout. The end time arrives as a ready string, scrolling
 * can be switched, and purchases come back as an int through onItemBuy.
 */
using Alsanor.Strange.Mediators;
using System;

namespace TorreDor
{
    /// <summary>
    /// 钻石包商店UI
    /// </summary>
    public interface IDiamondPackagesShopView : IWireableView,IMediatableView
    {
        event Action onClickCloseCallBack;

        event Action<int> onItemBuy;

        DiamondPackagesShopItemView GetShopItemClone();

        void ClearShopItem();

        void AddShopItem(DiamondPackagesShopItemView newShopItem);

        void RefreshGridLayout();

        void RefreshEndTime(String formatTime);

        void SetScrollViewEnabled(bool enabled);
    }
}
