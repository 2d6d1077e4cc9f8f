/*
 * Turns a slash-separated weight string into running sums and draws a box index weighted by each
 * part.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using TorreDor;
using UnityEngine;

namespace TorreDor
{
    public class TresureSpawn : ITresureSpawn, IUpdateable
    {
        public string scale { get; set; }
        public int levelID { get; set; }

        /// <summary>
        /// total is the sum of all weights; spawnPercentage holds the running sums.
        /// </summary>
        private int total;
        private List<int> spawnPercentage = new List<int>();
        public int GetBoxIndex(ILevelList levelList)
        {
            // When the activity flag is set, the first request for a level list returns index 0
            // and raises its counter, so later requests take the weighted draw.
            if(ModelInstance.Instance.acitivtyConfigService.isOpendFirstGoldBox && levelList.initTreasureBoxCount == 0)
            {
                levelList.initTreasureBoxCount += 1;
                return 0;
            }
            // Finds the first running sum above a draw in [0, total): with scale "50/30/20" the
            // sums are 50, 80 and 100, and a draw of 79 gives index 1.
            int randomIndex = UnityEngine.Random.Range(0, total);
            for (int i = 0; i < spawnPercentage.Count; i++)
            {
                if (spawnPercentage[i] > randomIndex)
                {
                    return i;
                }
            }
            return spawnPercentage.Count - 1;
        }

        public void Update(JSONNode data)
        {

            levelID = data.GetInt("levelid", 0);
            scale = data.GetString("scale", null);
            spawnPercentage.Clear();
            // scale must be present and hold integers separated by "/"; a non-numeric part makes
            // int.Parse throw.
            string[] perecent = scale.Trim().Split(new char[] { '/' });
            total = 0;
            for (int i = 0; i < perecent.Length; i++)
            {
                total += int.Parse(perecent[i]);
                spawnPercentage.Add(total);
            }

        }
    }
}
