/*
 * View contract for the energy shop dialog. It raises close, buy-with-id and ask-friends events,
 * plus video ad show and finish events. UpdateEnergyPackages fills it with regular and discount
 * packages, the friend-request and auto-refill amounts, and a discount flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;

using Alsanor.Strange.Mediators;

namespace TorreDor {
     public interface IAddEnergyView : IWireableView, IMediatableView {
        event Action onClose;
        event Action<int> onBuyEnergy;
        event Action onAskFriends;

        string titleText { set; }

        void UpdateEnergyPackages(IList<EnergyPackage> packages, IList<EnergyPackage> discountPackages,int facebookRequestEnergyAmout, int energyAutoRefillAmount, ILocalizationService localization, bool isDiscount);
        event Action onVedioAdFinish;
        event Action onShowVedioAd;
        /// <summary>
        /// Unlike the ad select dialog, the video ad state here also takes a timesOut flag.
        /// </summary>
        void SetVedioAdActive(bool active, DateTime nowDate, DateTime openDate, bool timesOut);
        void ConfirmShowVedioAd();
    }
}
