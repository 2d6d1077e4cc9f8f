/*
 * Carries one row of a friends highscore list: position, name, score, picture, Facebook id, and
 * which gift (life or energy) can be sent and whether sending is available.
 */
using Alsanor.Foundation.Json;
using Alsanor.Foundation.Json.Encoding.JsonFx;

using UnityEngine;

using TorreDor;

namespace TorreDor{
	public class HighscoreItemData {
		public enum FacebookSendType
		{
			None = 0,
			Life = 1,
			Energy = 2		
		}
		
		public int index { get; set; }
		public string name { get; set; }
		public int score { get; set; }
		public Sprite sprite { get; set; }
		public string facebookId { get; set; }
		public FacebookSendType sendType { get; set; }
		public bool sendAvailable { get; set; }
	}
}
