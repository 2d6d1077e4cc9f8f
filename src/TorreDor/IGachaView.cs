/*
 * Gacha screen contract. Callers push currency, ticket, cost, progress and new-item values through
 * properties. They drive the display through refresh methods for progress, avatar, score levels,
 * credit exchange, draw results and item tips. The view raises events back for cancel, draw
 * completion, shop navigation, exchange, tips, ticket state and announcements. It also holds an
 * avatar animation list and an audio service as settable properties.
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

	public interface IGachaView : IWireableView, IMediatableView
	{
		string totalTicketNumTip {set; }
		string currencyText{set; }
		string coinText{set; }
		int specialTicketNum { get; set; }
		int currentSpecialTicket{ get; set;}

		int coin{ get; set;}

		int ticket{ get; set;}
		int diamond{ get; set;}
		int ticket_cost{ get; set;}
		string ticket_cost_str{ get; set;}
		int cost{ get; set;}
		int originCost{ get; set;}
		int costDiamond{ get; set;}
		bool isCurrencyGacha{ get; set;}
		bool isDiamondGacha { get; set;}
		int progressTotal{ get; set;}
		int progressDelta{ get; set;}
		bool isNewItem{ get; set;}
		bool isNewAvatar{ get; set;}

		IAvatarAnimationList avatarAnimationList { get; set; }
		IAudioService audioService { get; set; }

		event Action onCancel;
		event Action<bool , bool> onGachaDone;
		event Action<int> onGachaSpecialDone;
		event Action onCoinShop;
		event Action onDiamondShop;
		event Action<int> onCreditExchange;
		event Action<int, int> onClickItemTip;
		event Action checkHasNewItem;
		event Action outOfTicket;
		event Action<string> onRefreshAvatar;
		event Action onRefreshScoreUp;
		event Action onCheckCreditExchange;
		event Action onShowGachaTicketList;
		event Action<GameObject, AnnouncementItem> onSetAnnouncementPanel;
		


		void RefreshProgressBar(int total, int delta);
        /// <summary>
        /// Takes an integer state code together with a doneAction callback.
        /// </summary>
        void SetState(int state, Action doneAction);
		void SetSellUp (bool all_out);
        void RefreshAvatar(ICharacterInfo avatar, List<int> items, int miniID, IAvatarAnimation animation);
		/// <summary>
		/// The old and new score level lists exist both as properties and as RefreshScoreUp
		/// arguments.
		/// </summary>
		List<int> oldScoreLevel{ get; set;}
        List<int> newScoreLevel{ get; set;}
		void RefreshScoreUp(List<int> oldlevel, List<int> newLevel);
		void RefreshAvatarScorePanel(bool isNewItem , bool isNewAvatar, bool isDelayShowExchange, bool isFullset);


		string themeName {set; }
		void SetActivity(bool creditUp, int rateUpAvatar, int rateUpTheme, string rateUpAvtName);

		/// <summary>
		/// doneCbk defaults to null, so callers may omit the completion callback.
		/// </summary>
		void RefreshGachaEnd(bool isExist, IAvatarItem item, string itemName, bool isNewAvatar, int avatarID, string itemDesc, string newAvatarThemeName, Action doneCbk = null);
		void RefreshCreditExchange(IAvatarItem[] items, bool isNewItem, bool isNewAvatar);
		void ShowItemTip(int index, string itemName, string themeName, List<string> scoreUp, int avatar_id);

		/// <summary>
		/// Takes the ticket count as a string, not an integer.
		/// </summary>
		void AddGachaTicket(string spriteName, string name, string num, int id);
		void UpdateTicketScrollView ();
		void OnEsc();
		void DestroyAllGAF();

	}
}
