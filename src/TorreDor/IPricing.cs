/*
 * Updateable price sheet holding fixed costs for initial currency, life refills and gacha
 * variants. It lists currency, energy and coin packages in regular and discount groupings, and
 * currency also has a first-package list. Product info is a list of PaymentService.ProductInfo.
 * Lookup by product id exists only for currency packages, with a separate discount lookup.
 */
using UnityEngine;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IPricing : IUpdateable
    {
        int initialAmountCurrency { get; }
        int refillLivesPrice { get; }
        
        int gachaCoinCost { get; }
        int gachaTicketCost { get; }
        int gachaCoinCostDiscount { get; }
        int gachaDiamondCost { get; }

        IList<CurrencyPackage> packages { get; }
        IList<CurrencyPackage> firstPackages { get; }
        IList<CurrencyPackage> discountPackages { get; }
        IList<EnergyPackage> energyPackages { get; }
        IList<EnergyPackage> discountEnergyPackages { get; }
        IList<CoinPackage> discountCoinPackages { get; }
        IList<CoinPackage> coinPackages { get; }
        /// <summary>
        /// Unlike the IList package members, products is typed as a concrete List.
        /// </summary>
        List<PaymentService.ProductInfo> products
        {
            get;
        }

        CurrencyPackage GetPackage(string productId);
        CurrencyPackage GetDiscountPackage(string productId);
    }
}
