/*
 * Contract for the boost shop. InitBoostPackages builds entries from a BoostVO list and
 * ask-for-help text, and UpatePackageView refreshes one entry by BoostType. Purchase and
 * ask-for-help events carry the BoostType.
 */
using System;
using Alsanor.Strange.Mediators;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public interface IBoostShopView : IWireableView, IMediatableView
    {
        event Action<BoostType> onPurchase;
        event Action<BoostType> onAskForHelp;
        event Action onClose;

        string title { set; }

        void InitBoostPackages(IList<BoostVO> boosts, string askForHelpText);

        void UpatePackageView(BoostType type, string amountText, string infoText);
    }
}
