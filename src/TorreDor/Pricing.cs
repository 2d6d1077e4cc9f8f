/*
 * Holds the game's price configuration: gacha costs, starting currency, life refill price, and
 * lists of currency, energy and coin packages, each with a regular and a discount variant plus a
 * first-purchase currency list. The constructor sets working defaults and empty lists; Update then
 * overwrites every scalar and rebuilds every list from one JSON node. Lookups by store product id
 * search the currency lists, and products flattens the regular and first-purchase currency lists
 * into the form the payment service takes.
 */
using UnityEngine;
using System.Collections;
using Alsanor.Foundation.Json;
using System.Collections.Generic;


namespace TorreDor
{
    public class Pricing : IPricing, IUpdateable

    {
        private const string KEY_INITIAL_CURRENCY_AMOUNT = "initialAmountCurrency";
        private const string KEY_REFILL_LIVES_PRICE = "refillLivesPrice";
        private const string KEY_ENERGY_PACKAGES = "energyPackages";
        private const string KEY_COIN_PACKAGES = "coinPackages";

        private const string KEY_ENERGY_PACKAGES_DIS = "energyPackagesDiscount";
        private const string KEY_COIN_PACKAGES_DIS = "coinPackagesDiscount";

        private const string KEY_GACHA_COIN_COST = "gachaCoinCost";
        private const string KEY_GACHA_TICKET_COST = "gachaTicketCost";
        private const string KEY_GACHA_TICKET_COST_DIS = "gachaCoinCostDiscount";
        private const string KEY_GACHA_DIAMOND_COST = "gachaDiamondCost";

        /// <summary>
        /// The three currency package lists are read only from these Android-named keys; no other
        /// platform key is read here.
        /// </summary>
        private const string KEY_PACKAGES = "packagesAndroid";
        private const string KEY_PACKAGES_DIS = "packagesAndroidDiscount";
        private const string KEY_PACKAGES_DIS_First = "packagesAndroidDiscountFirst";



        public int initialAmountCurrency{ get; private set; }

        public int refillLivesPrice { get; private set; }

        /// <summary>
        /// Regular, first-purchase and discount currency packages; GetPackage searches them in the
        /// order packages, discountPackages, firstPackages.
        /// </summary>
        public IList<CurrencyPackage> packages { get; private set; }
        public IList<CurrencyPackage> firstPackages { get; private set; }
        public IList<CurrencyPackage> discountPackages { get; private set; }


        public IList<EnergyPackage> energyPackages { get; private set; }
        public IList<EnergyPackage> discountEnergyPackages { get; private set; }

        public IList<CoinPackage> coinPackages { get; private set; }
        public IList<CoinPackage> discountCoinPackages { get; private set; }


        public int gachaCoinCost { get; private set; }
        public int gachaTicketCost { get; private set; }
        public int gachaCoinCostDiscount { get;  private set; }
        public int gachaDiamondCost { get; set; }



        /**
         * List of Cash Packages
         */
        public List<PaymentService.ProductInfo> products
        {
            // Builds a new list on every read, regular packages first and first-purchase packages
            // after, copying id, amount and both display prices; discount packages are not
            // included. With two regular and one first-purchase package the result has three
            // entries in that order.
            get{
                List<PaymentService.ProductInfo> productList = new List<PaymentService.ProductInfo>();

                for(int i=0,count=this.packages.Count;i<count;i++){
                    CurrencyPackage package = packages[i];
                    productList.Add(new PaymentService.ProductInfo()
                        {
                            id = package.productIdentifier, 
                            amount=package.amountGained,
                            priceUSDollars = package.priceUSDollars,
                            priceJPYen = package.priceJPYen

                        });
                }

                for(int i=0,count=this.firstPackages.Count;i<count;i++){
                    CurrencyPackage package = firstPackages[i];
                    productList.Add(new PaymentService.ProductInfo()
                        {
                            id = package.productIdentifier, 
                            amount=package.amountGained,
                            priceUSDollars = package.priceUSDollars,
                            priceJPYen = package.priceJPYen

                        });
                }


                return productList;
            }
        }

        /// <summary>
        /// These defaults hold only until Update runs, because Update reads every scalar with a
        /// default of 0; e.g. a config lacking gachaCoinCost turns 6000 into 0.
        /// </summary>
        public Pricing() {

            gachaCoinCost = 6000;
            gachaTicketCost = 1;
            this.gachaDiamondCost = 50;
            initialAmountCurrency = 50;
            refillLivesPrice = 20;
            // Every list starts empty so lookups and products work before the first Update.
            this.discountPackages = new List<CurrencyPackage>();
            this.packages = new List<CurrencyPackage>();
            this.firstPackages = new List<CurrencyPackage>();
            this.energyPackages = new List<EnergyPackage>();
            this.coinPackages = new List<CoinPackage>();

            this.discountEnergyPackages = new List<EnergyPackage>();
            this.discountCoinPackages = new List<CoinPackage>();

        }
        /// <summary>
        /// Linear search of discountPackages only; returns the first package whose
        /// productIdentifier equals productId by ordinal string comparison, or null when none
        /// matches.
        /// </summary>
        public CurrencyPackage GetDiscountPackage(string productId){
            CurrencyPackage result = null;
            for(int i = 0,count=this.discountPackages.Count;i<count;i++){
                CurrencyPackage package = discountPackages[i];
                if(package.productIdentifier==productId){
                    result = package;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Searches packages, then discountPackages, then firstPackages, stopping at the first
        /// match, so an id present in both the regular and discount lists resolves to the regular
        /// package. Returns null when no list holds the id; a null productId matches a package
        /// whose identifier is null.
        /// </summary>
        public CurrencyPackage GetPackage(string productId){
            CurrencyPackage result = null;
            for(int i = 0,count=this.packages.Count;i<count;i++){
                CurrencyPackage package = packages[i];
                if(package.productIdentifier==productId){
                    result = package;
                    break;
                }
            }

            if(result!=null){
                return result;
            }
            for(int i = 0,count=this.discountPackages.Count;i<count;i++){
                CurrencyPackage package = discountPackages[i];
                if(package.productIdentifier==productId){
                    result = package;
                    break;
                }
            }

            if(result!=null){
                return result;
            }

            for(int i = 0,count=this.firstPackages.Count;i<count;i++){
                CurrencyPackage package = firstPackages[i];
                if(package.productIdentifier==productId){
                    result = package;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the scalars first, then rebuilds each list; every loader clears only its own list
        /// before filling it, so the order of these calls does not change the result.
        /// </summary>
        public void Update(JSONNode data)
        {
            this.gachaCoinCost = data.GetInt(KEY_GACHA_COIN_COST, 0);
            this.gachaTicketCost = data.GetInt(KEY_GACHA_TICKET_COST, 0);
            this.initialAmountCurrency = data.GetInt(KEY_INITIAL_CURRENCY_AMOUNT, 0);
            this.refillLivesPrice = data.GetInt(KEY_REFILL_LIVES_PRICE, 0);
            // gachaCoinCostDiscount is read from the "gachaCoinCostDiscount" key held in
            // KEY_GACHA_TICKET_COST_DIS.
            this.gachaCoinCostDiscount = data.GetInt(KEY_GACHA_TICKET_COST_DIS,0);
            this.gachaDiamondCost = data.GetInt(KEY_GACHA_DIAMOND_COST,0);

            //hardCurrencyPackage
            UpdateHardCurrencyPackages(data.GetCollection(KEY_PACKAGES, null));

            // Each collection is fetched with null as the default; only UpdateCoinPackages checks
            // for null, so the other six keys are expected to be present.
            UpdateFirstCurrencyPackages(data.GetCollection(KEY_PACKAGES_DIS_First, null));

            UpdateDiscountCurrencyPackages(data.GetCollection(KEY_PACKAGES_DIS, null));

            UpdateDiscountEnergyPackages(data.GetCollection(KEY_ENERGY_PACKAGES_DIS, null));

            UpdateDiscountCoinPackages(data.GetCollection(KEY_COIN_PACKAGES_DIS, null));
            //energyPackages
            UpdateEnergyPackages(data.GetCollection(KEY_ENERGY_PACKAGES, null));

            UpdateCoinPackages(data.GetCollection(KEY_COIN_PACKAGES, null));
        }
            /// <summary>
            /// Replaces packages with one CurrencyPackage per node in array order;
            /// CurrencyPackage.Update takes no index, so the position is not stored.
            /// </summary>
            private void UpdateHardCurrencyPackages(IList<JSONNode> collection){
                this.packages.Clear();
                for(int i=0,count= collection.Count;i<count;i++){
                    JSONNode data = collection[i];
                    var package = new CurrencyPackage();
                    package.Update(data);
                    this.packages.Add(package);
                }
            }
            /// <summary>
            /// Same rebuild for firstPackages, which products appends after the regular packages
            /// and GetPackage searches last.
            /// </summary>
            private void UpdateFirstCurrencyPackages(IList<JSONNode> collection){
                this.firstPackages.Clear();
                for(int i=0,count= collection.Count;i<count;i++){
                    JSONNode data = collection[i];
                    var package = new CurrencyPackage();
                    package.Update(data);
                    this.firstPackages.Add(package);
                }
            }
            /// <summary>
            /// Rebuilds discountEnergyPackages, passing each node's array position as the package
            /// index, e.g. the third node gets index 2.
            /// </summary>
            private void UpdateDiscountEnergyPackages(IList<JSONNode> collection){
                this.discountEnergyPackages.Clear();
                for( int i=0,count = collection.Count;i<count ;i++){
                    var data = collection[i];
                    var package = new EnergyPackage();
                    package.Update(i,data);
                    this.discountEnergyPackages.Add(package);
                }
            }
            /// <summary>
            /// Rebuilds discountCoinPackages the same way, with indexes counting from 0 in this
            /// list alone, so regular and discount coin packages can share index values.
            /// </summary>
            private void UpdateDiscountCoinPackages(IList<JSONNode> collection){
                this.discountCoinPackages.Clear();
                for(int i=0,count=collection.Count;i<count;i++){
                    var data = collection[i];
                    var package = new CoinPackage();
                    package.Update(i,data);
                    this.discountCoinPackages.Add(package);
                }
            }

            /// <summary>
            /// Rebuilds discountPackages, the only list GetDiscountPackage searches and the second
            /// one GetPackage tries.
            /// </summary>
            private void UpdateDiscountCurrencyPackages(IList<JSONNode> collection){
                this.discountPackages.Clear();
                for(int i=0,count= collection.Count;i<count;i++){
                    JSONNode data = collection[i];
                    var package = new CurrencyPackage();
                    package.Update(data);
                    this.discountPackages.Add(package);
                }
            }
        /// <summary>
        /// Rebuilds energyPackages with indexes matching array positions.
        /// </summary>
        private void UpdateEnergyPackages(IList<JSONNode> collection){
            this.energyPackages.Clear();
            for( int i=0,count = collection.Count;i<count ;i++){
                var data = collection[i];
                var package = new EnergyPackage();
                package.Update(i,data);
                this.energyPackages.Add(package);
            }
        }

        /// <summary>
        /// Clears coinPackages before the null check, so a config without coinPackages leaves the
        /// list empty rather than holding earlier values.
        /// </summary>
        private void UpdateCoinPackages(IList<JSONNode> collection){
            this.coinPackages.Clear();
            if(collection == null)
                return;
            for(int i = 0,count = collection.Count;i<count;i++){
                var data = collection[i];
                var package = new CoinPackage();
                package.Update(i, data);
                this.coinPackages.Add(package);
            }
        }

    }
}
