/*
 * Contract for the boost purchase dialog. Write-only texts, two price strings, discount display
 * and an icon index fill it, and SetPos places it.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IBoostPurchaseView : IWireableView, IMediatableView
    {
        event Action onClose;
        /// <summary>
        /// onPurchase passes an int, while onClose and onAddCurrency carry no argument.
        /// </summary>
        event Action<int> onPurchase;
        event Action onAddCurrency;

        string titleText { set; }
        string captionText { set; }
        string itemName { set; }
        string itemDescr { set; }
        string iconName { set; }
        string price1 { set; }
        string price3 { set; }
        bool showDiscount { set; }
        string discountRate { set; }
        int infoIconIndex { set; }

        void SetPos(int x, int y);
    }
}
