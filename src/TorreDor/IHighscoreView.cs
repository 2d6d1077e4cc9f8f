/*
 * Highscore list view contract. It adds and clears score rows, shows title and button texts, and
 * toggles content availability, energy use and the send-to-all button.
 */
using System;
using strange.extensions.pool.api;
using strange.extensions.signal.impl;
using Alsanor.Strange.Mediators;
using UnityEngine;
using UnityEngine.UI;

namespace TorreDor
{
	public interface IHighscoreView : IMediatableView
	{
		event Action onSendToAll;
		event Action<string> onItemClicked;
		string thousandsSeparator{ set; }
		void  AddScore(HighscoreItemData itemData, int centerOnIndex, int count);
		void Clear();

		string titleText { set; }

		string buttonText { set; }

		void SetContentAvailable(bool isContentAvailable, bool useEnergy, bool showSendToAllButton);
	}
}
