/*
 * Holds one real-money currency package read from a JSON node, with the store product id, display
 * prices in two currencies, a first-purchase flag and a discount rate. Update fills these fields
 * from data, while the real-price fields are reset rather than read.
 */
using UnityEngine;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class CurrencyPackage : IUpdateable
    {
        private const string AMOUNT_GAINED_KEY = "amountGained";
        private const string PRODUCT_IDENTIFIER_KEY = "productIdentifier";
        private const string ICON_ID_KEY = "iconId";
        private const string PRICE_US_DOLLARS_KEY = "priceUSDollars";
        private const string PRICE_JP_YEN_KEY = "priceJPYen";
        private const string FIRST_ONLY = "onlyFirst";

        private const string DISCOUNT_RATE = "discountRate";

        public int amountGained { get; set; }

        /**
       * Unique Identifier used by Apple and Google to identify the product.
       */
        public string productIdentifier { get; set; }
        /**
        * Unique Identifier for the type of Currency, used to load styles
        */ 
        public string iconId { get; set; }

        /**
         * Price in US Dollars. only for display purpose!
         */
        public float priceUSDollars { get; set; }
        /**
         * Price in JP Yen. only for display purpose!
         */
        public float priceJPYen { get; set; }

        public string realPricePrefix { get; set; }

        public string realPriceText { get; set; }
        public float realPriceAmount { get; set; }

        /// <summary>
        /// Prefixes the yen sign to the float's string form, so a priceJPYen of 120 reads "￥120".
        /// </summary>
        public string priceJPYenText{
            get{ return "￥" + priceJPYen; }
        }

        public int subGained { get; set; }


        public bool onlyFirst { get; set; }
        public float discountRate { get; set; }

        /// <summary>
        /// Reads each field with a default: 0 for amounts and prices, null for ids, false for
        /// onlyFirst and 1 for discountRate, so a node without a rate gives 1 rather than 0.
        /// </summary>
        public void Update(JSONNode data)
        {
            this.amountGained = data.GetInt(AMOUNT_GAINED_KEY, 0);
            this.productIdentifier = data.GetString(PRODUCT_IDENTIFIER_KEY, null);
            this.iconId = data.GetString(ICON_ID_KEY, null);
            this.priceUSDollars = data.GetFloat(PRICE_US_DOLLARS_KEY, 0.0f);
            this.priceJPYen = data.GetFloat(PRICE_JP_YEN_KEY, 0.0f);
            this.subGained = data.GetInt("subGained",0);

            this.onlyFirst = data.GetBoolean(FIRST_ONLY,false);

            this.discountRate = data.GetFloat(DISCOUNT_RATE,1);
            // The real-price fields are not in data; clearing them here stops values from an
            // earlier Update surviving on a reused instance.
            this.realPriceText = "";
            this.realPriceAmount = 0;
            this.realPricePrefix = "";
        }
    }
}
