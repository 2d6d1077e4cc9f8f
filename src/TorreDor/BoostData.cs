/*
 * Tracks one booster's owned amount, purchased amount, free amount and how often it has been used
 * in the level; only amount and amountPurchased are saved, as integers. A static helper formats a
 * second count as hours, minutes and seconds.
 */
using System.Collections.Generic;

using Alsanor.Foundation.Json;
using Alsanor.Foundation.Json.Encoding.JsonFx;

using UnityEngine;

using TorreDor;

namespace TorreDor{
	public class BoostData{
		
		private const string AMOUNT_KEY = "amount";
		
		private const string NEXT_REFILL_AT_KEY = "nextRefillAt";
		private const string AMOUNT_PURCHASED_KEY = "amountPurchased";
		
		public int amount;
		
		public int useAmount;
		
		public const int USE_AMOUNT_LIMIT_PER_LEVEL = 100;
		
		public int amountPurchased { get; set; }
		
		public int freeAmount;
		
		/// <summary>
		/// The limit counts as reached at 100 uses, not after.
		/// </summary>
		public bool IsExceedUseLimit()
		{
			if (useAmount >= USE_AMOUNT_LIMIT_PER_LEVEL)
			{
				return true;
			}
			return false;
		}
		
		public bool HasAmount()
		{
			// Free stock is checked before owned stock; either alone is enough.
			if (freeAmount > 0)
				return true;
			if (amount > 0)
				return true;
			return false;
		}
		
		public void Update(JSONNode data){
			amount = data.GetInt(AMOUNT_KEY, 0);
			// A save without the purchased key loads as 0.
			amountPurchased = data.HasKey(AMOUNT_PURCHASED_KEY) ? data.GetInt(AMOUNT_PURCHASED_KEY, 0) : 0;
		}
		
		public IDictionary<string, int> Export(){
			Dictionary<string, int> map = new Dictionary<string, int>();

			map[AMOUNT_KEY] = amount;

			map[AMOUNT_PURCHASED_KEY] = amountPurchased;

			return map;
		}
		
		public static string GetFormatedRemainingTime(string timerTemplate, int remainingTime)
		{
			// Splits seconds into two-digit parts for the template's {0}, {1} and {2}: 3725 gives
			// 1 h, 2 min, 5 s, formatted as "01", "02", "05"; hours above 99 print with more
			// digits.
			int displayRemainingHour = remainingTime / 60 / 60;
			int displayRemainingMin = remainingTime / 60 % 60;
			int displayRemainingSec = remainingTime % 60;
			string formatedHour = displayRemainingHour < 10 ? "0" + displayRemainingHour : displayRemainingHour.ToString();
			string formatedMin = displayRemainingMin < 10 ? "0" + displayRemainingMin : displayRemainingMin.ToString();
			string formatedSec = displayRemainingSec < 10 ? "0" + displayRemainingSec : displayRemainingSec.ToString();
			
			return string.Format(timerTemplate, formatedHour, formatedMin, formatedSec);
		}
	}
}
