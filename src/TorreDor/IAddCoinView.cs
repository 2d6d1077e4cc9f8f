/*
 * View contract for the coin shop dialog. It raises onClose, and raises onBuyCoin with an int.
 * UpdateCoinPackages fills it with regular and discount package lists and a discount flag.
 */
using System;

using Alsanor.Strange.Mediators;

namespace TorreDor {
     public interface IAddCoinView : IWireableView, IMediatableView {
        event Action onClose;
        event Action<int> onBuyCoin;

        string addMore {set;}
        string addNoMore {set;}
        void UpdateCoinPackages(System.Collections.Generic.IList<CoinPackage> packages, System.Collections.Generic.IList<CoinPackage> discountPackages, ILocalizationService localization, bool isDiscount);
    }
   
}
