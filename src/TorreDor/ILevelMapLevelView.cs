/*
 * Contract for a level map node. It fires onInitialized with the concrete LevelMapLevelView and is
 * told its index, the level count, the current level and its stars.
 */
using Alsanor.Strange.Mediators;
using System;

namespace TorreDor
{
	public interface ILevelMapLevelView : IMediatableView
	{
		event Action<LevelMapLevelView> onInitialized;

		LEVEL_TYPE nodeType { get; }

		int levelIndex { get; set; }

		bool isLastLevel { get; set; }

        bool isTestVersion { get; set; }

		void SetLevelCount (int levelCount);

		void SetCurrentLevel (int newLevel);

        /// <summary>
        /// The two-argument overload also passes stars. DirectSetStars takes the same int state as
        /// SetCurrentStars.
        /// </summary>
        void SetCurrentLevel(int newLevel,int newStars);
        void SetCurrentStars(int newState);
        void DirectSetStars(int newState);

        void PlayIndexAnimation(int starIndex);

		void ClearBackGroundGaf(int i);

		void SetAnimationLoop(int loop);
	}
}
