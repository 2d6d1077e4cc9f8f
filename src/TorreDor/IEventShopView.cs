/*
 * Event shop view contract: write-only currency and tip texts, a refresh from a list of items,
 * select, cancel and tip-click events, a currency icon refresh and an escape handler.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using strange.extensions.pool.api;
using strange.extensions.signal.impl;
using Alsanor.Strange.Mediators;


namespace TorreDor
{

	public interface IEventShopView : IWireableView, IMediatableView
	{
		string currencyNum{set;}
		string tips{set;}
		
		void RefreshItems(System.Collections.Generic.List<IEventShopItem> arr);
		event Action<int> onSelect;
		event Action onCancel;
		event Action<EventShopItemView> onClickTis;
		void RefreshCurrencyIcons(string icon);
		void OnEsc();
	}
}
