/*
 * Popup that lists the running event maps and lets the player enter one. Awake subscribes each map
 * button to OnEventIn, which passes the chosen ActivityType on through onEventIn. UpdateMapItems
 * shows one button per given id and hides the rest; closing or Esc raises onClose. The entrance
 * icon switches at once or after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
	public class EventMapSelectView : WireableView, IEventMapSelectView
	{
		public event Action onClose;

		public event Action<ActivityType> onEventIn;

		// One button a running event map, in the order of the event map ids.
		public EventMapSelectItemView[] mapItems;

		public GameObject entranceIcon;

		void Awake()
		{
			foreach (var item in mapItems)
			{
				item.onClick += OnEventIn;
			}
		}

		public void UpdateMapItems(List<int> eventIds)
		{
			for (int i = 0; i < mapItems.Length; i++)
			{
				mapItems[i].gameObject.SetActive(i < eventIds.Count);
				if (i < eventIds.Count)
				{
					mapItems[i].UpdateView(eventIds[i]);
				}
			}
		}

		public void SetEntranceIconActive(bool active, float delay)
		{
			// A delayed switch needs a coroutine on an active object, so an inactive view switches
			// at once and ignores the delay.
			if (delay > 0f && gameObject.activeInHierarchy)
			{
				StartCoroutine(DelaySetEntranceIcon(active, delay));
			}
			else
			{
				entranceIcon.SetActive(active);
			}
		}

		private IEnumerator DelaySetEntranceIcon(bool active, float delay)
		{
			yield return new WaitForSeconds(delay);
			entranceIcon.SetActive(active);
		}

		public void OnEventIn(ActivityType type)
		{
			if (onEventIn != null)
			{
				onEventIn(type);
			}
		}

		public void OnClose()
		{
			if (onClose != null)
			{
				onClose();
			}
		}

		public void OnEsc()
		{
			OnClose();
		}
	}
}
