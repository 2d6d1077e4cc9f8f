/*
 * Contract for the level editor HUD. The view raises events for brush, category, play, settings,
 * add, subtract and close actions. Callers push in the brush sprite, event level range, category
 * keys and visibility.
 */
using System;
using strange.extensions.pool.api;
using strange.extensions.signal.impl;
using Alsanor.Strange.Mediators;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace TorreDor
{
	public interface IEditorHUDView : IWireableView, IMediatableView
	{
		event Action onSelectBrush;
		event Action onPlay;
		event Action onLevelSettings;
		event Action<bool, string> onClose;
		event Action onAdd;
		event Action onSubtract;
		event Action<int> onCycleBrush;
		event Action<int> onCycleCategory;
		event Action<int> onSetBrush;	
		event Action<int> onSetCategory;


		void SetBrush (string spriteId);
		void SetEventLevelRange (string range, List<EventLevelRangesItem> rangsList);

		/// <summary>
		/// The category keys are write-only, so the view receives them but cannot return them.
		/// </summary>
		IList<KeyCode> categoryKeys { set; }
		bool isVisible { get; set; }
		LevelSettingsView _settingsView { get; set; }
	}

}
