/*
 * Holds two int-keyed dictionaries of IUnlockConfig, plus lookups for a level by UnlockEntryType
 * and for a config by level.
 */
using System.Collections.Generic;

namespace TorreDor
{
	public interface IUnlockConfigList : IUpdateable
	{
        IDictionary<int, IUnlockConfig> unlockCornerDic { get; }
        IDictionary<int, IUnlockConfig> unlockAvatarDic { get; }

        int GetUnlockLevel(UnlockEntryType type);

        IUnlockConfig GetUnlockConfig(int level);
    }
}
