/*
 * Event world map view contract. The view raises events for level, serial level and special level
 * clicks, refresh requests, the end of the unlock animation and quit. It accepts progress, drag
 * gesture, avatar and current map updates.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using strange.extensions.pool.api;
using strange.extensions.signal.impl;
using Alsanor.Strange.Mediators;
using System.Collections.Generic;
using GAF.demoFont.scripts;


namespace TorreDor
{
	public interface IEventWorldMapView : IWireableView, IMediatableView
	{
		IAudioService audioService { get; set; }
		event Action<WorldMapEventSpecialLevelView> onRefreshEventSpecialLevel;
		event Action<WorldMapSerialLevelView > onRefreshSerialLevel;
		event Action<int, int> onSpecialLevelClicked;
		event Action<int> onLevelClicked;
		event Action<List<int>, int> onSerialLevelClicked;
		event Action onUnlockAnimationFinished;
		event Action onApplicationQuit;
		/// <summary>
		/// Stars come as one array entry per level, along with the highest level, the newly reached
		/// level and a jump flag.
		/// </summary>
		void UpdateLevelProgress(int maxLevel, int[] starsPerLevel, int newLevel, bool canJumpLevel );
		void SetFingerGesture(bool canDrag);
		void UpdateNewyearAvatars(IUser user);
		bool GetFingerGesture ();
		void setCurrentEventWorldMap(IActivityConfig activitConfig);
		List<GameObject> GetCurrentEventWorldMaps();
		GameObject GetCurrentEventWorldMap();
	}
}
