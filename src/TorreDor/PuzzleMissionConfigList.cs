/*
 * Keeps the puzzle missions loaded from the "content" array in three views: the full list in load
 * order, a lookup by picture id, and lists grouped by mission type. Update clears and rebuilds all
 * three together, so after each Update they describe the same data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class PuzzleMissionConfigList : IPuzzleMissionConfigList, IUpdateable
    {
        private List<IPuzzleMissionConfig> _puzzleMissionConfigs = new List<IPuzzleMissionConfig>();
        public IList<IPuzzleMissionConfig> puzzleMissionConfigs
        {
            get { return _puzzleMissionConfigs; }
        }

        private Dictionary<int, IPuzzleMissionConfig> _puzzleMissionDic = new Dictionary<int, IPuzzleMissionConfig>();
        /// <summary>
        /// Falls back to the entry at key 0, which Update seeds with an empty placeholder; that key
        /// exists only after Update has run, so Update must come before any lookup.
        /// </summary>
        public IPuzzleMissionConfig GetPuzzleMission(int picId)
        {
            if (_puzzleMissionDic.ContainsKey(picId))
                return _puzzleMissionDic[picId];
            return _puzzleMissionDic[0];
        }

        private Dictionary<int, List<IPuzzleMissionConfig>> _puzzleMissionTypes = new Dictionary<int, List<IPuzzleMissionConfig>>();

        private void SortPuzzleMission(IPuzzleMissionConfig PuzzleMission)
        {
            int missionType = PuzzleMission.missionType;
            if (!_puzzleMissionTypes.ContainsKey(missionType))
                _puzzleMissionTypes[missionType] = new List<IPuzzleMissionConfig>();
            _puzzleMissionTypes[missionType].Add(PuzzleMission);
        }
        /// <summary>
        /// An unknown type gets an empty list stored and returned, so callers never receive null;
        /// the returned list is the grouping list itself, not a copy.
        /// </summary>
        public IList<IPuzzleMissionConfig> GetPuzzleMissionListByType(int type)
        {
            if (!_puzzleMissionTypes.ContainsKey(type))
                _puzzleMissionTypes[type] = new List<IPuzzleMissionConfig>();
            return _puzzleMissionTypes[type];
        }


        public void Update(JSONNode data)
        {
            var collection = data.GetCollection("content", null);
            _puzzleMissionConfigs.Clear();
            _puzzleMissionDic.Clear();
            _puzzleMissionTypes.Clear();
            // The placeholder is added before the loop, so a mission whose picId is 0 replaces it,
            // and for duplicate picIds the last mission loaded wins.
            _puzzleMissionDic[0] = new PuzzleMissionConfig() { desc = ""};

            foreach (var map in collection)
            {
                IPuzzleMissionConfig puzzleMission = new PuzzleMissionConfig();
				puzzleMission.Update(map);
                _puzzleMissionConfigs.Add(puzzleMission);
                SortPuzzleMission(puzzleMission);
                _puzzleMissionDic[puzzleMission.picId] = puzzleMission;
            }
        }
    }
}
