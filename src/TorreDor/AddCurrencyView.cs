/*
 * The diamond shop dialog: one row per store package, copied from a hidden template row and laid
 * out by LayoutPackages, showing the diamonds gained (with the bonus) and the store price; a row
 * given a discount package shows that package's offer. A row's buy button calls OnBuy with the
 * row's id, which raises onBuyClick. The retry button (shown while the store has no products)
 * raises onRetry; the legal notice's two links raise onLawA and onLawB; close raises onClose.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class AddCurrencyView : WireableView, IAddCurrencyView
    {
        public event Action onClose;
        public event Action<int> onBuyClick;
        public event Action onRetry;
        public event Action onLawA;
        public event Action onLawB;

        public UILabel captionLabel;
        public UILabel retryLabel;
        public GameObject retryButton;

        /// <summary>
        /// The legal notice with its two links.
        /// </summary>
        public GameObject currencyLaw;

        public UIGrid grid;

        /// <summary>
        /// The row copied for each package; kept hidden itself.
        /// </summary>
        public UILabel itemTemplate;

        public ILocalizationService localizationService { get; set; }

        public string addMore { private get; set; }
        public string addNoMore { private get; set; }
        public string captionText { private get; set; }
        public string retryText { private get; set; }

        public bool isCurrenyLawShow
        {
            set { NGUITools.SetActive(currencyLaw, value); }
        }

        public override void Refresh()
        {
            captionLabel.text = captionText;
            retryLabel.text = retryText;
        }

        public void ShowRetryButton(bool visible)
        {
            NGUITools.SetActive(retryButton, visible);
        }

        public void AddPackage(int id, bool isJp, string subgainedText, CurrencyPackage package, CurrencyPackage discountPackage)
        {
            NGUITools.SetActive(itemTemplate.gameObject, false);
            CurrencyPackage shown = discountPackage != null ? discountPackage : package;
            GameObject go = NGUITools.AddChild(grid.gameObject, itemTemplate.gameObject);
            go.name = id.ToString();
            NGUITools.SetActive(go, true);
            string bonus = shown.subGained > 0 ? " " + subgainedText + " " + shown.subGained : "";
            string price = isJp ? shown.priceJPYenText : shown.realPricePrefix + " " + shown.realPriceText;
            go.GetComponent<UILabel>().text = shown.amountGained + bonus + " : " + price;
        }

        public void LayoutPackages()
        {
            grid.Reposition();
        }

        public void CleanUp()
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

        public void OnBuy(int id)
        {
            if (LockUI() && onBuyClick != null)
            {
                onBuyClick(id);
            }
        }

        public void OnRetry()
        {
            if (LockUI() && onRetry != null)
            {
                onRetry();
            }
        }

        public void OnLawA()
        {
            if (onLawA != null)
            {
                onLawA();
            }
        }

        public void OnLawB()
        {
            if (onLawB != null)
            {
                onLawB();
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
