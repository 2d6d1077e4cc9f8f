/*
 * Plain data holder pairing an item type string with an amount.
 */
using UnityEngine;

namespace TorreDor {
	public class LevelSettingsIcon {
		public string _itemType;
		public int _amount;

		public LevelSettingsIcon (string type, int amount) {
			_itemType = type;
			_amount = amount;
		}
	}
}
