/*
 * World map screen contract. The view reports clicks, loading, animation ends and map changes
 * through events. The presenter drives it with level progress, bubbles, friend pictures, the
 * avatar and corner animations. Audio, activity config and image cache are set on it as
 * properties.
 */
using System;
using Alsanor.Strange.Mediators;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public interface IWorldMapView : IWireableView
    {
        /// <summary>
        /// Both click events pass an int. Locked nodes raise their own event rather than
        /// onLevelClicked.
        /// </summary>
        event Action<int> onLevelClicked;
        event Action<int> onLevelLockClicked;
        event Action onUnlockAnimationFinished;
        event Action mapLoaded;
        event Action<int> updateCurrentMapLevelNum;
        event Action onDelayAction;
        event Action onApplicationQuit;
		/// <summary>
		/// Each drag change carries a bool and a string.
		/// </summary>
		event Action<bool,string> onForceSetWorldMapDrag;
		event Action<bool> onCornerAnimationStop;
		event Action<int> onReachLockLevel;// cheap map
		event Action<int> onUndoReachNextMap;
		#region Event of Scene
        /// <summary>
        /// These pass the WorldMapMiniLevelView or WorldMapCorner itself, while onMiniLockClick and
        /// onGotMini pass only an int.
        /// </summary>
        event Action<WorldMapMiniLevelView> onRefreshMiniLevel;
        event Action<WorldMapMiniLevelView> onMiniLevelClick;
        event Action<int> onMiniLockClick;
        event Action<WorldMapCorner> onRefreshCorner;
        event Action<int> onGotMini;
        event Action<WorldMapMiniLevelView> onShowMiniLevelView;
		#endregion


		#region Default outer connection should Provide By Inherency
		string comingSoonText { set; }

        IAudioService audioService { get; set; }

        IActivityConfig activityConfig { get; set; }

        IImageCachingService imageCache { get; set; }

        #endregion

        ICornerAnimList _cornerAnimList { get; set; }

        int maxLevelNum { get; set; }

        int _maxLockLevelNum { get; set; } //cheap map

        void RemoveFriendPictures();

        /// <summary>
        /// One call carries the current and max level, stars per level as an int array, the new
        /// level with its stars, and the lock level.
        /// </summary>
        void UpdateLevelProgress(int currentLevel, int maxLevel, int[] starsPerLevel, bool avatarAnimated,int newLevel,int newStars,int maxLockLevelNum);//Cheap map

        void SetUserPicture(Sprite picture,int h_id);

        void UpdateLevelPicBubble(Dictionary<int, string> dicLevelPic);

        void UpdateLevelHeartBubble(List<int> levels);

        void SetFingerGesture(bool value);

        bool GetFingerGesture();

        /// <summary>
        /// The callback is handed over with the corner index, so when it runs is up to the view.
        /// </summary>
        void ShowCornerAnim(int index, Action callback);

		/// <summary>
		/// Takes the full friend list. Clearing friends from the map is a separate call from
		/// RemoveFriendPictures.
		/// </summary>
		void ShowFriendOnMap(List<FriendData> allFriends);

		void ClearMapFriends();

        void SetMapAvatar(bool show);
    }
}
