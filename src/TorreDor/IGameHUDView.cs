/*
 * In-game HUD view contract: pause and new-star events, moves texts, refreshes of score,
 * objectives, stars and moves, hint messages, bonus item display and move animations.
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
	public interface IGameHUDView : IWireableView, IMediatableView,IObjectivesView
	{
		event Action onPause;
		event Action<int> onNewStarActivate;

		string movesText{ set; }

		string movesText_s{ set; }

		void RefreshScoreAndObjectives(int score, bool animated);

		void RefreshStars();

		void RefreshMoves(string moves,bool isWarning, int amount);

		void Init(IList<int> starPosition,string thousandsSeparator);

		void ShowHintMessage(string text, HintMessageType type);

		void HideHitMessage();

		void SetBonusItem(string iconName, string itemName, int rare);

		void PlayOutMoveAniamtion(int leftMoves);

		void HidePause();

		/// <summary>
		/// Takes the round and the UI update signal together with the start position and move
		/// count.
		/// </summary>
		void AddMovesFlyUI(Vector3 startPos, int moves, IRound round,UpdateGameUISignal updateGameUI); 

	}
}
