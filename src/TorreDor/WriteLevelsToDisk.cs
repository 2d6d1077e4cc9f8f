/*
 * Runs as a StrangeIoC command that turns the injected level list into JSON files under
 * Assets/Resources/Configuration. Execute sorts the levels by number and routes each one by the
 * type of its zero-based index into a bucket. A bucket is written out through SaveLevels whenever
 * it fills, and once more after the loop. SaveLevels hands the chunk to Serialize and
 * GetLevelData, then SaveFile pretty-prints and writes the result. SaveOldLevelConfig is a
 * separate entry point that writes the whole list into one file.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using LitJson;
using UnityEngine;

namespace TorreDor
{
    public class WriteLevelsToDisk : strange.extensions.command.impl.Command
    {
        [Inject]
        public ILevelList levelList { get; set; }
        /// <summary>
        /// Maximum levels per normal, mini or event file; test files are not split by this.
        /// </summary>
        const int LEVEL_NUMBER_FOR_EACH_UNIT = 240;
        /// <summary>
        /// Width of each test band: band j covers level numbers 10000*(j+1) to 10000*(j+1)+9999
        /// inclusive.
        /// </summary>
        const int TEST_LEVEL_NUMBER_FOR_EACH_UNIT = 9999;

        [Inject]
        public List<int> eventLevelOnline { get; set; }
        public override void Execute()
        {
            List<ILevel> levels = new List<ILevel>(levelList.levels);
            // Sorting first makes each chunk hold consecutive level numbers, so file 1 always has
            // the lowest ones.
            levels.Sort((a, b) =>
            {
                return a.levelNum.CompareTo(b.levelNum);
            });

            List<ILevel> normal_levels = new List<ILevel>();
            List<ILevel> mini_levels = new List<ILevel>();
            List<ILevel> event_levels = new List<ILevel>();
            List<ILevel> online_level = new List<ILevel>();

            // Slot 0 is never filled or written; slots 1 to 8 map to files test_level_2 to
            // test_level_9.
            List<ILevel>[] tests_levels = new List<ILevel>[9];
            for (int i = 0; i < tests_levels.Length; i++)
            {
                tests_levels[i] = new List<ILevel>();
            }
            //直接保存至Resources文件夹中
            string resourcePath = "/Resources/Configuration/";
            int normal_configCnt = 0;
            int mini_configCnt = 0;
            int event_configCnt = 0;

            for (int i = 0; i < levels.Count; i++)
            {
                ILevel level = levels[i];
                // LevelType and the online list both work on zero-based indices, so level 1
                // becomes index 0.
                var levelIndex = level.levelNum - 1;

                var levelType = LevelType.GetLevelType(levelIndex);

                switch (levelType)
                {
                    case LevelType.TypeID.Normal:
                        {
                            // A full bucket is flushed before the new level is added. For example,
                            // the 241st normal level first writes normal_level_1 with the previous
                            // 240, then starts the next bucket.
                            if (normal_levels.Count == LEVEL_NUMBER_FOR_EACH_UNIT)
                            {
                                normal_configCnt++;
                                SaveLevels(resourcePath + "normal_level_" + normal_configCnt, normal_levels);
                                normal_levels.Clear();
                            }
                            normal_levels.Add(level);
                        }
                        break;
                    case LevelType.TypeID.Mini:
                        {
                            if (mini_levels.Count == LEVEL_NUMBER_FOR_EACH_UNIT)
                            {
                                mini_configCnt++;
                                SaveLevels(resourcePath + "mini_level_" + mini_configCnt, mini_levels);
                                mini_levels.Clear();
                            }
                            mini_levels.Add(level);
                        }
                        break;
                    case LevelType.TypeID.Activity:
                    case LevelType.TypeID.Treasure:
                    case LevelType.TypeID.EventSpecial:
                    case LevelType.TypeID.Serial:
                    case LevelType.TypeID.LongChallenge:
                        {
                            if (event_levels.Count == LEVEL_NUMBER_FOR_EACH_UNIT)
                            {
                                event_configCnt++;
                                SaveLevels(resourcePath + "event_level_" + event_configCnt, event_levels);
                                event_levels.Clear();
                            }
                            // An online event level still goes into its regular event file as
                            // well.
                            event_levels.Add(level);
                            if (IsNeedOnlineEventLevel(levelIndex))
                            {
                                online_level.Add(level);
                            }
                        }
                        break;
                    case LevelType.TypeID.Test:
                        {
                            //官方测试关有最大关卡数限制
                            for (int j = 1; j < 9; j++)
                            {
                                // For example, level 23456 matches only j = 1 (20000 to 29999) and
                                // lands in test_level_2. Test levels outside 20000 to 99999 match
                                // no band and are not written.
                                if (level.levelNum >= 10000 * (j + 1) && level.levelNum <= 10000 * (j + 1) + TEST_LEVEL_NUMBER_FOR_EACH_UNIT)
                                {
                                    tests_levels[j].Add(level);
                                }
                            }
                        }
                        break;
                }
            }

            for (int i = 1; i < 9; i++)
            {
                if (tests_levels[i].Count != 0)
                {
                    SaveLevels(resourcePath + "test_level_" + (i + 1), tests_levels[i]);
                }
            }

            // 保存剩下的新版
            if (normal_levels.Count > 0)
            {
                normal_configCnt++;
                SaveLevels(resourcePath + "normal_level_" + normal_configCnt, normal_levels);
                normal_levels.Clear();
            }
            if (mini_levels.Count > 0)
            {
                mini_configCnt++;
                SaveLevels(resourcePath + "mini_level_" + mini_configCnt, mini_levels);
                mini_levels.Clear();
            }
            if (event_levels.Count > 0)
            {
                event_configCnt++;
                SaveLevels(resourcePath + "event_level_" + event_configCnt, event_levels);
                event_levels.Clear();
            }

            if (online_level.Count > 0)
            {
                SaveLevels(resourcePath + "event_level_online", online_level);
                // Both files get identical content.
                SaveLevels(resourcePath + "event_level_online_backup", online_level);
                online_level.Clear();
            }
        }

        bool IsNeedOnlineEventLevel(int index)
        {
            var ret = false;
            // An event index qualifies if it was injected as online or LevelType treats it as a
            // treasure level.
            if (eventLevelOnline.Contains(index) || LevelType.IsTreasureLevel(index))
            {
                ret = true;
            }
            return ret;
        }

        void SaveLevels(string path, List<ILevel> list)
        {
            IDictionary<string, object> dict = Serialize(list);
            // The ".json" extension is added here, so callers pass names without it.
            SaveFile(path + ".json", dict);
        }

        void SaveFile(string path, IDictionary<string, object> dict)
        {
            string jsonStr = JsonMapper.ToJson(dict);
            jsonStr = JsonFormatter.FormatJson(jsonStr);
            // The path is relative to the Assets folder, and an existing file is overwritten.
            File.WriteAllText(Application.dataPath + path, jsonStr);
        }

        IDictionary<string, object> Serialize(List<ILevel> unit_levels)
        {
            Dictionary<string, object> result = new Dictionary<string, object>
            {
                    { "content", GetLevelData(unit_levels) }
            };
            return result;
        }

        IDictionary<string, object> GetLevelData(List<ILevel> unit_levels)
        {
            // The keys are zero-padded to five digits, so string order matches numeric order for
            // indices up to 99999.
            SortedDictionary<string, object> data = new SortedDictionary<string, object>();
            int cnt = unit_levels.Count;
            for (int i = 0; i < cnt; i++)
            {
                ILevel level = unit_levels[i];
                var levelIndex = level.levelNum - 1;

                IDictionary<string, object> levelData = level.Serialize();
                // Overwrites any "n" the level produced with its zero-based index. For example,
                // level 7 gets n = 6 under key "00006". A second level with the same number in one
                // chunk replaces the first.
                levelData["n"] = levelIndex;
                data[levelIndex.ToString("00000")] = levelData;
            }
            return data;
        }


        public void SaveOldLevelConfig()
        {
            // Writes the whole list through the list's own Serialize, with no sorting, grouping or
            // chunking.
            string jsonStr = JsonMapper.ToJson(levelList.Serialize());
            jsonStr = JsonFormatter.FormatJson(jsonStr);
            var path = "/Resources/Configuration/levels.json";
            File.WriteAllText(Application.dataPath + path, jsonStr);
        }

    }
}
