/*
 * Holds the diamond package shop's grid of item views, each cloned from a hidden template. Every
 * added item has its onBuy wired to OnItemViewBuy, which re-raises the price through onItemBuy for
 * the mediator. ClearShopItem unwires those callbacks before it deletes the grid children. Close
 * clicks are forwarded through onClickCloseCallBack.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using calmefen;

namespace TorreDor
{
    /*
     * 钻石礼包限时商店
     */
    public class DiamondPackagesShopView : WireableView, IDiamondPackagesShopView
    {
        // 物品的UI滚动视图
        public UIScrollView scrollViewTarget;
        // 商店物品集合
        public UIGrid packagesGrid;
        // 结束时间
        public UILabel labelEndTime;

        // 具体物品单项(物品模板)
        public DiamondPackagesShopItemView itemModel;
        // 需要保存父节点的Item引用用来清空：父节点item的Mediator中会注册回调方法(remove需要引用(this.OnItemBuy)再赋值为空)
        public List<DiamondPackagesShopItemView> itemList = new List<DiamondPackagesShopItemView>();
        
        private void Start()
        {
            // The template stays in the scene only as the source for clones, so it is hidden.
            itemModel.gameObject.SetActive(false);
        }
        
        // 从模板拷贝
        public DiamondPackagesShopItemView GetShopItemClone()
        {
            return UnityEngine.Object.Instantiate<DiamondPackagesShopItemView>(itemModel);
        }

        // 清空所有的child
        public void ClearShopItem()
        {
            // 注销itemChild的回调
            foreach (var item in itemList)
            {
                // Callbacks are dropped before the children are destroyed, so a stale item cannot
                // report a purchase.
                item.onBuy = null;
            }
            itemList.Clear();
            calmefen.UnityHelper.RemoveChildren(packagesGrid.gameObject);
        }

        // view添加child
        public void AddShopItem(DiamondPackagesShopItemView newShopItem)
        {
            DiamondPackagesShopItemView shopItem = newShopItem;
            itemList.Add(shopItem);
            // This replaces any earlier onBuy, so each item reports to this view only.
            shopItem.onBuy = OnItemViewBuy;
            calmefen.UnityHelper.ChangeParentLocalPosition(shopItem.gameObject, packagesGrid.gameObject);
        }

        // 每个child都注册了回调, 给Mediator
        public void OnItemViewBuy(int price){
            // Purchases are ignored when no mediator has subscribed.
            if(onItemBuy!=null)
            onItemBuy(price);
        }

        // 点击X按钮(Mediator用到)
        public event Action onClickCloseCallBack;
        public void OnClickClose() {
            onClickCloseCallBack();
        }

        // 更新物品集合
        public void RefreshGridLayout()
        {
            // This is called after all items are added, so the grid lays them out once.
            packagesGrid.Reposition();
        }
        // 刷新结束时间
        public void RefreshEndTime(string formatTime)
        {
            labelEndTime.text = formatTime;
        }
        public void SetScrollViewEnabled(bool enabled)
        {
            scrollViewTarget.enabled = enabled;
        }
        // 购买物品
        public event Action<int> onItemBuy;
    }
}
