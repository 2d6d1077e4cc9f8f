/*
 * Holds a flat set of player figures (lives, both currencies, highest level reached, a reason text
 * and draw tickets) as settable properties with no logic of its own.
 */
using Alsanor.Foundation.Json;
using Alsanor.Foundation.Json.Encoding.JsonFx;

using UnityEngine;

using TorreDor;

namespace TorreDor{
	public class AppTrackingData {
		
		public int configVersion { get; set; }
		public int lives { get; set; }
		public int currency { get; set; }
		public int softCurrency { get; set; }
		public int maxLevel { get; set; }
		public string maxLevelName{ get; set; }
		public string reason { get; set; }
		public int gacha_ticket {get;set;}
		public int fp { get; set; }

    }
}
