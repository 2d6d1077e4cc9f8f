/*
 * View contract for the premium currency shop dialog. It raises close, buy-with-id, retry and two
 * legal-notice events. The caller sets its texts, toggles the notice and the retry button, and
 * builds the list with CleanUp, AddPackage and LayoutPackages.
 */
using System;

using Alsanor.Strange.Mediators;

namespace TorreDor {
     public interface IAddCurrencyView : IWireableView, IMediatableView {
        event Action onClose;
        event Action<int> onBuyClick;
        event Action onRetry;
        event Action onLawA;
        event Action onLawB;
        bool isCurrenyLawShow { set; }
        ILocalizationService localizationService { get; set; }

        string addMore {set;}
        string addNoMore {set;}
        string captionText { set; }
        string retryText { set; }
        void ShowRetryButton(bool visible);
        void LayoutPackages();
        void CleanUp();
        /// <summary>
        /// Each package arrives with its id, a region flag, a gained-text string and a matching
        /// discount package.
        /// </summary>
        void AddPackage(int id, bool isJp, string subgainedText, CurrencyPackage package, CurrencyPackage discountPackage);
    }
}
