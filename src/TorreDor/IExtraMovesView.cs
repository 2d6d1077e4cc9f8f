/*
 * Extra moves offer view contract. It raises buy, super buy, spin, continue and resume events.
 * Callers set prices, objective progress, serial victory buttons, and the super revive and spin
 * panels.
 */
using System;
using strange.extensions.pool.api;
using strange.extensions.signal.impl;
using Alsanor.Strange.Mediators;
using System.Collections.Generic;

namespace TorreDor
{
	public interface IExtraMovesView : IWireableView, IMediatableView
	{
        event Action<bool> onBuyMoves;
        event Action onBuyMovesSuper;
        event Action onBuyMovesSuperCheckMoney;
		event Action onStartSpin;
		event Action onContinue;
		event Action onResumeGame;
		string reviveBuffItem { get; set; }
		string titleText { get; set; }
        /// <summary>
        /// Prices arrive both as integers and as strings, so callers must supply each form.
        /// </summary>
        void SetPriceAndMoves(int price, int oriprice, int moves, bool isDiscount, string originPrice, string discountStr, int reviveTicket);
		void Init(IList<ObjectiveProgress> progress);
		void Restart();
		void OnEsc();
		void InitSerialVicBoutton(bool rewardPre, bool showBox, bool idGold, int serialCount, List<string> icons, bool isInRange);
		void HideSerialVic();
		void ShowSuperRevive(bool show);
		void ShowSpinPanel(bool value);
	}
}
