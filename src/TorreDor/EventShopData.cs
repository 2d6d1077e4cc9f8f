/*
 * Keeps event shop state: a currency balance per shop event and, per event, how many of each item
 * were bought. Both maps are saved as separate JSON strings. Update parses each inside its own
 * try, so a bad value for one map is logged and leaves that map empty without stopping the other.
 */
using System;
using System.Collections.Generic;

using Alsanor.Foundation.Json;
using Alsanor.Foundation.Json.Encoding.JsonFx;

using UnityEngine;

using TorreDor;

namespace TorreDor{
	
	
	public class EventShopData{
		
		private const string EVENT_SHOP_CURRENCY = "event_shop_currency";
		private const string EVENT_SHOP_DATA = "event_shop_data";
		
		Dictionary<int, int> eventCurrencyData = new Dictionary<int, int>();
		
		Dictionary<int , Dictionary<int , int>> eventShopData = new Dictionary<int , Dictionary<int , int>> ();
		
		public void Update (JSONNode data) {
			try{
				// Clearing before the assignment means a failed parse leaves this map empty rather
				// than holding stale data.
				eventShopData.Clear();
				eventShopData = JSON.Deserialize<Dictionary<int , Dictionary<int , int>>>(data.GetString(EVENT_SHOP_DATA, null));
			}catch( Exception ){
				Log.Error("Deserialize event_shop_data exception " + data.ToString(), "");
			}
			try{
				eventCurrencyData.Clear();
				eventCurrencyData = JSON.Deserialize<Dictionary<int , int>>(data.GetString(EVENT_SHOP_CURRENCY, null));
			}catch( Exception ){
				Log.Error("Deserialize event_shop_currency exception " + data.ToString(), "");
			}
		}
		
		public IDictionary<string, string> Export () {
			Dictionary<string, string> map = new Dictionary<string, string> ();
			map [EVENT_SHOP_DATA] = JSON.Serialize (eventShopData);
			map [EVENT_SHOP_CURRENCY] = JSON.Serialize (eventCurrencyData);
			return map;
		}	
		
		
		/// <summary>
		/// An event with no entry has a balance of 0.
		/// </summary>
		public int GetEventCurrency( int shopEventID )
		{
			if(eventCurrencyData.ContainsKey(shopEventID))
			{
				return eventCurrencyData[shopEventID];
			}
			else
			{
				return 0;
			}
		}
		
		/// <summary>
		/// Adds num to the balance, creating the entry when missing; there is no upper cap.
		/// </summary>
		public void AddEventCurrency( int shopEventID , int num )
		{
			if(eventCurrencyData.ContainsKey(shopEventID))
			{
				int currencyNum = eventCurrencyData[shopEventID];
				eventCurrencyData[shopEventID] = currencyNum+num;
			}
			else
			{
				eventCurrencyData[shopEventID] = num;
			}
		}  
		
		/// <summary>
		/// The balance is clamped at 0 (5 minus 8 stores 0); an event with no entry is left
		/// untouched and no entry is created.
		/// </summary>
		public void SubEventCurrency( int shopEventID , int num )
		{
			if(eventCurrencyData.ContainsKey(shopEventID))
			{
				int currencyNum = eventCurrencyData[shopEventID] - num;
				if( currencyNum < 0 )
				{
					currencyNum = 0;
				}
				eventCurrencyData[shopEventID] = currencyNum;
			}
		} 
		
		/// <summary>
		/// Returns 0 when either the event or the item has no entry.
		/// </summary>
		public int GetShopItemNum( int eventID , int itemID )
		{
			Dictionary<int , int> singleEventShopData = null;
			if(eventShopData.ContainsKey( eventID ))
			{
				singleEventShopData = eventShopData[eventID];
				if(singleEventShopData.ContainsKey( itemID ))
				{
					return singleEventShopData[itemID];
				}
				else
				{
					return 0;
				}
			}
			return 0;
		}	
		
		
		/// <summary>
		/// Adds num to the item's bought count, creating the event's map and the item's entry as
		/// needed.
		/// </summary>
		public void AddShopItem( int eventID , int itemID , int num )
		{
			Dictionary<int , int> singleEventShopData = null;
			if(eventShopData.ContainsKey( eventID ))
			{
				singleEventShopData = eventShopData[eventID];
				
				if(singleEventShopData.ContainsKey(itemID))
				{
					int tempNum = singleEventShopData[itemID];
					singleEventShopData[itemID] = tempNum+num;
				}
				else
				{
					singleEventShopData[itemID] = num;
				}
			}
			else
			{
				singleEventShopData = new Dictionary<int, int>();
				singleEventShopData[itemID] = num;
				eventShopData[eventID] = singleEventShopData;

			}
		}	
		
		
	}

}
