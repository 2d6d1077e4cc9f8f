/*
 * Queries on the level list: counts, the max level, presence, lock and test state, raw data, skins
 * and achievements per index, and the next level.
 */
using System;

namespace TorreDor
{
	public interface ILevelMapLevel
	{
		/// <summary>
		/// Holds a System.Type and is settable.
		/// </summary>
		Type levelClass { get; set; }

		bool IsLastLevel();

		bool HasNextLevel();

		int nextLevelIndex { get; set; }

		new int GetNumLevels ();

		new int GetMaxLevel ();

		new bool HasLevelAt (int index);

		new string[] GetReadyAchievementsFor (int index);

		new object GetRawLevelData (int levelIndex);

		new bool IsLevelLocked (int levelIndex);

		bool IsTestLevel (int levelIndex);

		new string GetSkinIDFor (int index);

		new string GetMinColorSkinIDFor (int index);
	}
}
