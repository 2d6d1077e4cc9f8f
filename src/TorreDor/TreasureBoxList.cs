/*
 * Groups treasure entries from the "content" JSON collection by box id and then by entry id. It
 * picks one entry of a box at random, weighted by weight. Entries already gained as often as their
 * repeat_gain allows, according to the caller's gotIdDic, drop out of the draw.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using TorreDor;
using UnityEngine;

namespace TorreDor
{
    public class TreasureBoxList : ITreasureBoxList, IUpdateable
    {
        private Dictionary<int, Dictionary<int, ITreasureBox>> _treasureDic
            = new Dictionary<int, Dictionary<int, ITreasureBox>>();

        //boxid, treasure list
        public Dictionary<int, Dictionary<int, ITreasureBox>> treasureDic
        {
            get
            {
                return _treasureDic;
            }
        }

        //boxId， gotIdDic treasure get info by userstate
        public ITreasureBox GetTreasure(int boxId, Dictionary<int, int> gotIdDic)
        {
            // boxId must be loaded, or the lookup below throws KeyNotFoundException. gotIdDic maps
            // entry ids to times gained and may be null, which counts every entry as never gained.
            List<ITreasureBox> tempList = new List<ITreasureBox>();
            Dictionary<int, ITreasureBox> treasures = this.treasureDic[boxId];
            ITreasureBox treasure = null;

            int weightSum = 0;

            int gotNum = 0;

            foreach (int id in treasures.Keys)
            {
                treasure = treasures[id];
                gotNum = 0;
                if (gotIdDic != null)
                {
                    gotIdDic.TryGetValue(treasure.id, out gotNum);
                }

                // A repeat_gain above zero caps how often an entry can be drawn: repeat_gain 2
                // with gotNum 2 excludes it. Zero or less means no cap.
                if (treasure.repeat_gain > 0)
                {
                    if (gotNum < treasure.repeat_gain) {
                        tempList.Add(treasure);
                        weightSum += treasure.weight;
                    }
                } else {
                    tempList.Add(treasure);
                    weightSum += treasure.weight;
                }
            }

            // The draw stays below the eligible weight sum. With weights 5, 3 and 2 the sum is 10,
            // and a draw of 6 passes 5, reaches 8 and picks the second entry.
            int randomWeight = UnityEngine.Random.Range(0, weightSum);
            weightSum = 0;

            for (int i = 0; i < tempList.Count; i++) {
                treasure = tempList[i];
                weightSum += treasure.weight;    
                if (weightSum > randomWeight)
                {
                    break;
                }
            }
            return treasure;
        }

        #region IUpdateable implementation
        public void Update(JSONNode data)
        {
            // Rebuilt from scratch on each update; an entry with an existing box id and id
            // replaces the earlier one.
            this.treasureDic.Clear();

            var items = data.GetCollection("content");
            foreach (JSONNode node in items)
            {
                TreasureBoxConfig gachaBox = new TreasureBoxConfig();
                gachaBox.Update(node);
                this.InitTreasureDic(gachaBox);
            }
        }

        private void InitTreasureDic(ITreasureBox treasureBox)
        {
            int boxId = treasureBox.boxId;
            // The inner dictionary is created the first time a box id is seen.
            if (this.treasureDic.ContainsKey(treasureBox.boxId))
            {
                this.treasureDic[boxId][treasureBox.id] = treasureBox;
            } else {
                this.treasureDic[boxId] = new Dictionary<int, ITreasureBox>();
                this.treasureDic[boxId][treasureBox.id] = treasureBox;
            }
        }
        #endregion
    }
}
