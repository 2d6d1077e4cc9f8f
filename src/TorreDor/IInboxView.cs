/*
 * Inbox view contract: write-only texts, clearing and adding message rows with a portrait, a close
 * event, and an event that carries the list of selected strings.
 */
using System;
using System.Collections.Generic;
using strange.extensions.pool.api;
using strange.extensions.signal.impl;
using Alsanor.Strange.Mediators;
using UnityEngine;
using UnityEngine.UI;

namespace TorreDor
{
	public interface IInboxView : IWireableView, IMediatableView
	{
		string titleText { set; }
		string acceptText { set; }

		void CleanUp();
		void AddMessage(int index, string id, string header, string subheader, string type, Sprite portrait);

		event Action<IList<string>> onItemSelected;
		event Action onClose;
	}
}
