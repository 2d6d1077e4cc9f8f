/*
 * Holds a player's per-level results. These are a growable list of main-line scores indexed by
 * level, a list of event-level scores, and dictionaries of stars and scores for the branch level
 * kinds. GetScore routes a level number to the right store through the LevelType checks, and
 * missing entries read as zero. ExportToNetwork packs the two score lists into a JSON object, and
 * UpdateNetwork merges that local export with incoming data through UserDataMergeHandler.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using Alsanor.Foundation.Json.Mutable;

namespace TorreDor
{
    public class UserBase
    {
        public const string LEVEL_SCORES = "levelScores";
        public const string EVENT_LEVEL_SCORES = "eventLevelScores";

        /// <summary>
        /// Equals the list length until the list reaches 1000 entries, after which 9000 is added.
        /// Example: 999 entries give 999, while 1000 entries give 10000, which GetScore maps back
        /// to entry 1000 by subtracting 9000.
        /// </summary>
        public int maxLevelIndex {
            get{
                if(levelScores.Count >= 1000){
                    return levelScores.Count + 9000;
                }else{
                    return levelScores.Count;
                }
            }
        }

        /// <summary>
        /// Gets  or sets a value indicating whether is max level new
        /// </summary>
        public bool isMaxLevelNew { get; set; }
        
        /// <summary>
        /// Indexed directly by level number once GetScore has shifted numbers of 10000 and up; an
        /// entry of 0 means no score.
        /// </summary>
        public List<int> levelScores { get; set; }
        
        //事件关卡成绩记录
        public List<int> eventLevelScores { get; set; }

        public UserBase()
        {
            levelScores = new List<int>();
            eventLevelScores = new List<int>();
        }

        //主线关卡
        protected void EnsureScoreEntry(int levelNum, int defaultValue = 0)
        {
            // Pads the list with defaultValue until index levelNum exists, and each appended entry
            // sets isMaxLevelNew. Example: with 3 entries and levelNum 5, three entries are added
            // for indexes 3 to 5.
            while (levelScores.Count < levelNum + 1)
            {
                isMaxLevelNew = true;
                levelScores.Add(defaultValue);
            }
        }

        //事件关卡
        public bool SetEventScore(int levelNum, int score)
        {
            // Numbers of 11000 and up are shifted down by 10000 before indexing, so 11005 and 1005
            // address the same entry; GetEventScore applies the same shift.
            if (levelNum >= 11000){ 
                levelNum -= 10000;
            }
            EnsureEventScoreEntry(levelNum);
            int oldScore = this.GetEventScore(levelNum);
            // Only a strictly higher score is stored; an equal or lower one leaves the list as it
            // is and returns false. Replacing a slot that held 0 or less also sets isMaxLevelNew.
            bool newHighScore =  (oldScore < score);
            if(newHighScore){
                eventLevelScores[levelNum] = score;
                if (oldScore <= 0) {
                    isMaxLevelNew = true;
                }
            }
            return newHighScore;
        }

        //事件关卡
        protected void EnsureEventScoreEntry(int levelNum, int defaultValue = 0)
        {
            while (eventLevelScores.Count < levelNum + 1)
            {
                isMaxLevelNew = true;
                eventLevelScores.Add(defaultValue);
            }
        }

        //事件关卡
        public int GetEventScore(int levelNum)
        {
            if (levelNum >= 11000){ 
                levelNum -= 10000;
            }
            // Levels with no recorded entry read as 0 instead of throwing.
            if (levelNum >= eventLevelScores.Count)
            {
                return 0;
            }

            return eventLevelScores[levelNum];
        }

        /// <summary>
        /// The caller's node reference is not changed here; the merged node comes back only as the
        /// return value.
        /// </summary>
        public virtual JSONNode UpdateNetwork(JSONNode data)
        {
            var localValues = ExportToNetwork();
            data = this.MergeData(localValues, data);
            return data;
        }

        private JSONNode MergeData(JSONNode localData, JSONNode data)
        {
            var mergeHandler = new UserDataMergeHandler();
            return mergeHandler.MergeDictionaries(localData, data);
        }

        /// <summary>
        /// Virtual and called by UpdateNetwork, so an override changes what gets merged.
        /// </summary>
        public virtual JSONNode ExportToNetwork()
        {
            var exportJson = JSON.Factory.CreateObjectAsNode();

            exportJson.Add(LEVEL_SCORES, levelScores);
            exportJson.Add(EVENT_LEVEL_SCORES, eventLevelScores);

            return exportJson;
        }

        public int lastScoreCount{ get; set;}  = 0;
        public int lastEventScoreCount{ get; set;}  = 0;
        
        #region 分支关卡
        /// <summary>
        /// The constructor does not create these dictionaries, so they must be assigned before
        /// GetScore routes a level to one of them.
        /// </summary>
        public Dictionary<int, int> serialLevelStars { get; set; }
        public Dictionary<int, int> serialLevelScore { get; set; }

        public Dictionary<int, int> treasureLevelStars { get; set; }
        public Dictionary<int, int> treasureLevelscore { get; set; }

        public Dictionary<int, int> eventSpecialLevelStars { get; set; }
        public Dictionary<int, int> eventSpecialLevelscore { get; set; }
        public Dictionary<int, int> eventLongChallengeLevelStars { get; set; }
        public Dictionary<int, int> eventLongChallengeLevelScore { get; set; }
        public Dictionary<string, Dictionary<int, bool>> serialLevelState { get; set; }

        public int GetScore(int levelNum)
        {
            // The checks run in order and the first match wins; a number is treated as main-line
            // only when none matches. Event levels subtract LevelType.EVENT_BASE_LEVEL before the
            // lookup.
            if (LevelType.IsEventLevel(levelNum))
                return GetEventScore(levelNum - LevelType.EVENT_BASE_LEVEL);
            if (LevelType.IsTreasureLevel(levelNum))
                return GetLevelDataBase(treasureLevelscore, levelNum);
            if (LevelType.IsEventSpecialLevel(levelNum))
                return GetLevelDataBase(eventSpecialLevelscore, levelNum);
            if (LevelType.IsSerialLevel(levelNum))
                return GetLevelDataBase(serialLevelScore, levelNum);
            if (LevelType.IsLongChallengeLevel(levelNum))
                return GetLevelDataBase(eventLongChallengeLevelScore, levelNum);
            
            // Reverses the offset in maxLevelIndex, so level 10003 reads entry 1003.
            if (levelNum >= 10000)
                //转换关卡数
                levelNum -= 9000;
            if (levelNum >= levelScores.Count)
                return 0;

            return levelScores[levelNum];
        }

        /// <summary>
        /// A missing key leaves the out value at its default of 0, so unknown levels read as 0.
        /// </summary>
        protected int GetLevelDataBase(Dictionary<int, int> datas, int levelNum)
        {
            int retStars = 0;
            datas.TryGetValue(levelNum, out retStars);
            return retStars;
        }

        /// <summary>
        /// Stores only when the new value is strictly greater than the existing one, which counts
        /// as 0 if absent, and returns whether it stored.
        /// </summary>
        protected bool SetLevelDataBase(Dictionary<int, int> datas, int levelNum, int stars)
        {
            int oldStars = 0;
            bool retSetSuccess = false;
            datas.TryGetValue(levelNum, out oldStars);
            if (stars > oldStars)
            {
                retSetSuccess = true;
                datas[levelNum] = stars;
            }
            return retSetSuccess;
        }
        #endregion

        public int GetScoreForLevel(int levelIndex)
        {
            return GetScore(levelIndex);
        }

        /// <summary>
        /// True only for a positive score, so a stored 0 counts as no score.
        /// </summary>
        public bool HasScoreForLevel(int levelIndex)
        {
            return GetScore(levelIndex) > 0;
        }
    }
}
