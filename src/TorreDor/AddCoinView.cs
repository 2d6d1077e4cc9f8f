/*
 * The coin shop dialog: one row per coin package, copied from a hidden template row, showing the
 * coins gained (with the bonus, or the no-bonus text) and the diamond price; while a coin discount
 * runs the discount packages are listed instead. A row's buy button calls OnBuyCoin with the row's
 * index, which raises onBuyCoin; the close button raises onClose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class AddCoinView : WireableView, IAddCoinView
    {
        public event Action onClose;
        public event Action<int> onBuyCoin;

        public UIGrid grid;

        /// <summary>
        /// The row copied for each package; kept hidden itself.
        /// </summary>
        public UILabel itemTemplate;

        public string addMore { private get; set; }
        public string addNoMore { private get; set; }

        public void UpdateCoinPackages(IList<CoinPackage> packages, IList<CoinPackage> discountPackages, ILocalizationService localization, bool isDiscount)
        {
            NGUITools.SetActive(itemTemplate.gameObject, false);
            ClearGrid();
            foreach (CoinPackage package in isDiscount ? discountPackages : packages)
            {
                GameObject go = NGUITools.AddChild(grid.gameObject, itemTemplate.gameObject);
                NGUITools.SetActive(go, true);
                string bonus = package.subGained > 0 ? addMore + " " + package.subGained.ToString("#,###") : addNoMore;
                go.GetComponent<UILabel>().text = package.amountGained.ToString("#,###") + localization.GetText("shop_coin_count")
                    + " " + bonus + " : " + package.price;
            }
            grid.Reposition();
        }

        private void ClearGrid()
        {
            for (int i = grid.transform.childCount - 1; i >= 0; i--)
            {
                Transform child = grid.transform.GetChild(i);
                if (child != itemTemplate.transform)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        public void OnBuyCoin(int index)
        {
            if (LockUI() && onBuyCoin != null)
            {
                onBuyCoin(index);
            }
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
