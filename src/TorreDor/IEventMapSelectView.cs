/*
 * An event map view that raises close and activity-entry events, refreshes its items from event
 * ids and toggles its entrance icon after a delay.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using strange.extensions.pool.api;
using strange.extensions.signal.impl;
using Alsanor.Strange.Mediators;
using System.Collections.Generic;


namespace TorreDor
{
	public interface IEventMapSelectView : IWireableView, IMediatableView
	{
		event Action onClose;
		event Action<ActivityType> onEventIn;		
		void UpdateMapItems(List<int> eventIds);
		void SetEntranceIconActive(bool active, float delay);
	}
}
