/*
 * Relays the item shop's cancel and shop-switch button clicks as events for its mediator to
 * handle.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class ItemShopView : WireableView, IItemShopView
    {
        public event Action onCancel;

        //方案商店
        public event Action onSelectItem;

        public void OnCancel()
        {
            onCancel();
        }


        //方案商店 道具商店切换
        public void OnSelectItem()
        {
            onSelectItem();
        }
    }
}
