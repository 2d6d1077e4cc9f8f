/*
 * Updateable table of ICustomLevel keyed by int, with lookup by level, updates from a level list
 * or an activity, and UpdateTest taking raw JSON.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface ICustomLevelDic : IUpdateable
    {
        Dictionary<int, ICustomLevel> customLevels { get;}
        ICustomLevel GetItemByLevel(int level);
        void UpdateLevelListScore(ILevelList levelList);
        void UpdateActivityConfig(IActivity activity);
        void UpdateTest(JSONNode data);
    }
}
