/*
 * Holds one energy package read from a JSON node: amounts gained, icon id, integer price, an
 * infiniteTime value and its index in the source list.
 */
using UnityEngine;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class EnergyPackage
    {
        private const string AMOUNT_GAINED_KEY = "amountGained";
        private const string SUB_GAINED_KEY = "subGained";

        //Unique Identifier for the type of Currency, used to load styles
        private const string ICON_ID_KEY = "iconId";
        public int amountGained { get; set; }
        public int subGained { get; set; }
        public string iconId { get; set; }
        public int price { get; set; }
        public int index { get; set; }
        public int infiniteTime { get; set; }

        private const string PRICE = "price";
        /// <summary>
        /// Overwrites all fields, with 0 as the default for numbers and null for the icon id, so
        /// infiniteTime is 0 unless the node supplies it. Callers pass their loop counter as index.
        /// </summary>
        public void Update(int index, JSONNode data)
        {
            this.index = index;
            this.amountGained = data.GetInt(AMOUNT_GAINED_KEY, 0);
            this.subGained = data.GetInt(SUB_GAINED_KEY, 0);

            this.iconId = data.GetString(ICON_ID_KEY, null);

            this.price = data.GetInt(PRICE, 0);
            this.infiniteTime = data.GetInt("infiniteTime",0);
        }
    }
}
