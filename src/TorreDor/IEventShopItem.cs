/*
 * One updateable event shop entry. It holds display texts and icons, a price with its currency
 * type, purchase counts, reward ids, a state code, a new flag and an open date. Every member has
 * both a getter and a setter.
 */
using System;
using Alsanor.Foundation.Json;


namespace TorreDor
{
	public interface IEventShopItem : IUpdateable
	{
		string nameKey{ get; set;}
		string descKkey{get;set;}
		string itemDescritpion {get; set;}
		int eventID { get; set; }

		int num { get; set; }
		int price { get; set; }
		int currencyType {get; set;}
		string currencyIcon{ get; set;}
		int position {get; set;}
		string item_icon{ get; set;}
		int buyTimes{ get; set;}
		int rewardType{ get; set; }
		int id{ get; set; }

		int rewardID { get; set; }
		int shopItemState { get; set; }
		string name { get; set; }
		string desc { get; set; }
		bool isNew { get; set; }

		int times { get; set; }
		string showLeftTimes {get; set; } 

		DateTime openDate { get; set; }

	}
}
