/*
 * Keeps the levels both as a list sorted by levelNum and as a dictionary keyed by position. Update
 * rebuilds both from the "content" object, and UpdateLevelUnit or SetLevel add to them. The level
 * getter reads the list for indices below SPECIAL_LEVEL_START and the dictionary from there on.
 * Edits go through SetLevel, Delete and MoveBy on the list. Serialize writes the list back in the
 * same "content" shape, renumbering ordinary levels by list position as it goes.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class LevelList : ILevelList,IUpdateable
    {
        //第一次获得的特殊关卡是999之后开始的关卡ID都比998大，可用这条件判定是否是特殊关卡
        public const  int SPECIAL_LEVEL_START = 999; 
        public const  string POSITION_KEY = "n";

        /// <summary>
        /// Injected services passed into every Level constructed by the update methods.
        /// </summary>
        [Inject]
        public
        ISettings settings { get; set; }
        [Inject]
        public
        IColors colors { get; set; }
        [Inject]
        public IGameConfig gameConfig { get; set; }
        public int currentLevelIndex { get; set; }
        public int currentChallengeID { get; set; }
        public int currentChallengeMapID { get; set; }
        public List<int> serialLevelLevels { get; set; }

        public bool isInEventMap { get; set; }

        public int initTreasureBoxCount { get; set; }

        //轮廓活动打开的关卡数据，根据长轮廓活动打开关卡，根据longchallenge活动类型取对应轮廓活动打开的关卡(这里会因为活动结束没有自动清空，导致关卡结束会停留在长轮廓关卡，要注意)
        public Dictionary<int, LongChallengeLevelView> longchallengeOpenedLevelIDs { get; set; }

        public List<int> eventLevelOnline { get; set; } = new List<int>();

        /// <summary>
        /// Read-only wrapper over the sorted list, so edits must go through SetLevel, Delete or
        /// MoveBy.
        /// </summary>
        public IList<ILevel> levels
        {
            get { return _levels.AsReadOnly(); }
        }

        /// <summary>
        /// Linear search that matches on levelNum, not on the object reference; returns -1 when no
        /// entry has that number.
        /// </summary>
        int GetIndex(ILevel levelData)
        {
            for (int i = 0; i < _levels.Count; i++)
            {
                if (_levels[i].levelNum == levelData.levelNum)
                {
                    return i;
                }
            }
            return -1;//can`t find don`t worry
        }

        /// <summary>
        /// Replaces the entry with the same levelNum or appends a new one, then re-sorts so
        /// index-based reads stay in levelNum order. The dictionary slot is levelNum - 1, so level
        /// 1001 is stored at 1000.
        /// </summary>
        public void SetLevel(ILevel levelData)
        {
            int index = GetIndex(levelData);
            UnityEngine.Debug.Log("~~~~~~~~~~index = " + index);
            if (index < 0)
            {
                _levels.Add(levelData);

            }
            else
            {
                _levels[index] = levelData;
            }
            levelDic[levelData.levelNum - 1] = levelData;
            _levels.Sort((ILevel a, ILevel b) =>
            {
                return a.levelNum.CompareTo(b.levelNum);
            });
        }

        public ILevel level
        {
			get
			{
                // Example: currentLevelIndex 5 returns the sixth level in sort order, while 1000
                // is looked up in levelDic and gives null with an error log if nothing was stored
                // at that position.
                if (currentLevelIndex < SPECIAL_LEVEL_START)
                {
                    return _levels[currentLevelIndex];
                }
                else
                {
                    if (!levelDic.ContainsKey(currentLevelIndex))
                    {
                        UnityEngine.Debug.LogError("get level error: not find currentLevelIndex=" + currentLevelIndex);
                        return null;
                    }
                    return levelDic[currentLevelIndex];
                }
			}
        }

       /// <summary>
       /// Filled from each record's position field on load and from levelNum - 1 in SetLevel; in
       /// this class only the level getter reads it.
       /// </summary>
       Dictionary<int, ILevel> levelDic = new Dictionary<int, ILevel>();

        List<ILevel> _levels = new List<ILevel>();

        /// <summary>
        /// Appends without clearing. A levelNum already present gets a second list entry, while a
        /// repeated position just overwrites its dictionary slot.
        /// </summary>
        public void UpdateLevelUnit(JSONNode data)
        {
            var levelsList = data.GetDictionary("content");
            foreach (var key in levelsList.Keys)
            {
                var levelData = levelsList[key];
                var level = new Level(settings,gameConfig,colors);
                level.Update(levelData);
                _levels.Add(level);
                var position = levelData.GetInt(POSITION_KEY);
                levelDic[position] = level;
            }
            _levels.Sort((ILevel a, ILevel b) =>
            {
                return a.levelNum.CompareTo(b.levelNum);
            });
        }

        /// <summary>
        /// Builds a fresh, repeat-free list of zero-based indices (levelNum - 1), so two records
        /// for level 12 yield [11]. The Level objects are used only to read levelNum and are not
        /// kept.
        /// </summary>
        public void UpdateLevelUnit_EventOnline(JSONNode data)
        {
            eventLevelOnline = new List<int>();
            var levelsList = data.GetDictionary("content");
            foreach (var key in levelsList.Keys)
            {
                var levelData = levelsList[key];
                var level = new Level(settings, gameConfig, colors);
                level.Update(levelData);
                if (!eventLevelOnline.Contains(level.levelNum - 1))
                    eventLevelOnline.Add(level.levelNum - 1);
            }
        }

        /// <summary>
        /// Full reload that clears both collections first; the long-challenge map is only created
        /// when missing, so its entries survive reloads.
        /// </summary>
        public void Update (JSONNode data) {
            _levels.Clear();
            levelDic.Clear();
            var levelsList = data.GetDictionary ("content");
            if (ExtensionUtility.IsNull(longchallengeOpenedLevelIDs))
            {
                longchallengeOpenedLevelIDs = new Dictionary<int, LongChallengeLevelView>();
            }

            foreach (var key in levelsList.Keys) {
                var levelData = levelsList[key];
                var level = new Level (settings, gameConfig,colors);
                level.Update (levelData);
                _levels.Add (level);
                var position = levelData.GetInt(POSITION_KEY);
                levelDic[position] = level;
            }
            _levels.Sort((ILevel a, ILevel b) =>
            {
                return a.levelNum.CompareTo(b.levelNum);
            });
        }

        /// <summary>
        /// Removes by list index only; levelDic keeps the entry, and numbers stay as they are until
        /// GetLevelData renumbers on save.
        /// </summary>
        public void Delete(int index)
        {
            _levels.RemoveAt(index);
        }

        /// <summary>
        /// Swaps levelNum with the level at the target index, moves the level there, and returns
        /// the new index, or the old one when the target is out of range. Example: nums [1,2,3],
        /// index 1, steps 1 gives nextIndex 2, which is the last index, so level 2 becomes 3 and is
        /// appended, leaving [1,2,3] with the result 2. For larger steps the levels in between keep
        /// their numbers.
        /// </summary>
        public int MoveBy(int index,int steps)
        {
            int levelsCount = _levels.Count - 1;
            int nextIndex = index + steps;
            var level = _levels[index];
            // After this return nextIndex lies in 0..Count-1, so the clamps at the end never
            // change it; steps 0 takes neither branch and leaves the list as it is.
            if(nextIndex >= _levels.Count || nextIndex < 0)
            {
                UnityEngine.Debug.LogWarning("out of levels count range ! nextIndex="+nextIndex);
                return index;
            }
            var nextLevel = _levels[nextIndex];
            //neighbour level need to switch their level num
            var tmpOrder = level.levelNum;
            level.levelNum = nextLevel.levelNum;
            nextLevel.levelNum = tmpOrder;
            if (steps < 0)
            {
				if (nextIndex >= 0)
				{
					_levels.RemoveAt(index);
					_levels.Insert(nextIndex, level);
				}
            }
            else if (steps > 0)
            {
				if (nextIndex < levelsCount)
				{
					_levels.RemoveAt(index);
					_levels.Insert(nextIndex, level);
				}
                else if(nextIndex == levelsCount)
				{
					_levels.RemoveAt(index);
					_levels.Add(level);
				}
            }
            nextIndex = UnityEngine.Mathf.Max(0, nextIndex);
            nextIndex = UnityEngine.Mathf.Min(levelsCount, nextIndex);
			return nextIndex;
        }

        public IDictionary<string,object> Serialize()
        {
            var dict = new Dictionary<string, object>()
            {
                {
                    "content",
                    GetLevelData()
                }
            };
            return dict;
        }
        /// <summary>
        /// SortedDictionary orders by string key, and the four-digit padding keeps that order
        /// numeric.
        /// </summary>
        IDictionary<string, object> GetLevelData()
        {
           var dict = new SortedDictionary<string, object>();
            for (int i=0,count = _levels.Count;i<count;++i)
            {
                ILevel level =_levels[i];
                int keyNum = level.levelNum;
                // Levels numbered 1000 and up keep their number and are stored under levelNum - 1,
                // so 1005 gets key "1004" and position 1004.
                if(keyNum>=1000)// 显示 999
                {
                    int fitNum = keyNum-1;

                    var levelSaveData = level.Serialize();
                    levelSaveData[POSITION_KEY] = fitNum;
                    dict[fitNum.ToString("0000")] = levelSaveData;
                    UnityEngine.Debug.LogError("xxxxxxx "+ fitNum);
                }
                else
                {
                    // Ordinary levels are renumbered on the live objects by list position: the
                    // level at index 7 gets levelNum 8, key "0007" and position 7.
                    level.levelNum = i+1;
                    var levelSaveData = level.Serialize();
                    levelSaveData[POSITION_KEY] = i;//0开始,从编辑器打开
                    dict[i.ToString("0000")] = levelSaveData;
                }
                /*
                 虽然这样显示编辑器不会错乱
                其实存储关卡数据在本地可能会产生不同价格关卡存储
                此时g根据position排序会后出刷到前面，而不是后面
                所以存储关卡的时候，我们还是要通过关卡的ID来存储，保障唯一性。
                 */
            }
            return dict;
        }

    }
}
