/*
 * Keeps one spawn table per level id, loaded from the "content" JSON collection, and forwards
 * box-index requests to the table of the given level.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using TorreDor;
using UnityEngine;

namespace TorreDor
{
    public class TreasureSpawnList : ITreasureSpawnList, IUpdateable
    {
        private Dictionary<int, ITresureSpawn> treasureSpawnDic = new Dictionary<int, ITresureSpawn>();

        public int GetBoxIndex(int levelId, ILevelList levelList)
        {
            // levelId must have been loaded by Update, or the dictionary lookup throws
            // KeyNotFoundException.
            return treasureSpawnDic[levelId].GetBoxIndex(levelList);
        }

        public void Update(JSONNode data)
        {
            treasureSpawnDic.Clear();
            var items = data.GetCollection("content");
            foreach (JSONNode node in items)
            {
                ITresureSpawn spawn = new TresureSpawn();
                spawn.Update(node);
                // Entries with the same level id keep the last one read.
                treasureSpawnDic[spawn.levelID] = spawn;
            }
        }
    }
}
