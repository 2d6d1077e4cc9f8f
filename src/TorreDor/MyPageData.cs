/*
 * Holds the profile page's state: the chosen background, owned backgrounds, selected avatar items,
 * lean avatar ids, per-avatar reward ids, counters for new backgrounds and items, and the timer
 * and puzzle count that decide when a tip is shown. Only the background id and three id lists go
 * through Update and Export; the rest lives in memory, and Update clears the reward map and the
 * last shown avatars. After Update, UpdateAvatarItemMapOfBg must run to rebuild the per-avatar
 * item groups from selectItems. The tip cycle is InitMypageTipData once, AddPuzzleNum per finished
 * puzzle, IsTiggerTip to test, and ResetMypageTipData to restart the count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class MyPageData
    {
        public int currentBGID = 1;
        List<int> bgList = new List<int>();

        public List<int> selectItems = new List<int>();
        public List<int> leanAvatarIDs = new List<int>();
        Dictionary<int, List<int>> avatar_items_map = new Dictionary<int, List<int>>();
        Dictionary<int, List<int>> bg_items_map = new Dictionary<int, List<int>>();

        private const string CURRENT_BG = "CURRENT_BG";

        private const string MP_BG_LIST = "MP_BG_LIST";

        private const string MP_ITEMS = "MP_ITEMS";

        private const string MP_LEAN_AVATAR = "MP_AVATAR_LEAN";

        Dictionary<int, int> avatar_reward_map = new Dictionary<int, int>();


        /// <summary>
        /// Number of finished puzzles needed before IsTiggerTip returns true.
        /// </summary>
        private const int PUZZLE_LIMIT = 5;
        //how many seconds trigger the tip once
        private const int TIME_LIMIT = 1800;

        private int lastTimeStamp;
        private int puzzleNum;
        /// <summary>
        /// Makes InitMypageTipData a one-time call; later calls return false and leave the counters
        /// running.
        /// </summary>
        private bool isInit;
        private bool isGotRecipeReward;

        /// <summary>
        /// Any value above 0 makes IsMypageHasNew return true until ClearNewTip sets it back to 0.
        /// </summary>
        public int newBg;

        public int newItem;

        public bool IsMypageHasNew()
        {
            if (newBg > 0 || newItem > 0)
            {
                return true;
            }
            return false;
        }
        public void ClearNewTip()
        {
            newBg = 0;
            newItem = 0;
        }

        public void SetRewardID(int avatar_id, int id)
        {
            avatar_reward_map[avatar_id] = id;
        }

        /// <summary>
        /// Returns 0 for an avatar with no reward id set.
        /// </summary>
        public int GetRewardID(int avatar_id)
        {
            if (avatar_reward_map.ContainsKey(avatar_id))
            {
                return avatar_reward_map[avatar_id];
            }
            return 0;
        }

        public void SetRecipeRewardState(bool state)
        {
            isGotRecipeReward = state;
        }

        public bool GetRecipeRewardState()
        {
            return isGotRecipeReward;
        }

        public List<int> GetLastShowAvatars()
        {
            return m_lastShowAvatars;
        }
        /// <summary>
        /// Copies into the held list rather than keeping the caller's list, and null just empties
        /// it; the getter returns that same held list.
        /// </summary>
        public void SetLastShowAvatars(List<int> avatars)
        {
            m_lastShowAvatars.Clear();
            if (avatars != null)
                m_lastShowAvatars.AddRange(avatars);
        }
        List<int> m_lastShowAvatars = new List<int>();

        //my page assitant data
        /// <summary>  
        /// init when data load 
        /// </summary> 
        public bool InitMypageTipData()
        {
            if (isInit)
            {
                return false;
            }
            // The stamp comes from DateTimeUtil.ConvertDateTimeInt, the same scale that
            // IsTiggerTip subtracts from and compares with TIME_LIMIT.
            lastTimeStamp = DateTimeUtil.ConvertDateTimeInt(DateTime.Now);
            puzzleNum = 0;
            newItem = 0;
            isInit = true;
            return true;
        }

        public void ResetMypageTipData()
        {
            puzzleNum = 0;
            lastTimeStamp = DateTimeUtil.ConvertDateTimeInt(DateTime.Now); ;
        }

        public int GetLastTimeStamp()
        {
            return lastTimeStamp;
        }

        public int GetPuzzleNum()
        {
            return puzzleNum;
        }
        public void AddPuzzleNum()
        {
            puzzleNum++;
        }
        /// <summary>
        /// Example: 5 finished puzzles trigger at once; with fewer, 1801 units since the stamp
        /// trigger a tip, but exactly 1800 does not, because the test is strict.
        /// </summary>
        public bool IsTiggerTip()
        {
            //pazzle finish is 5
            if (puzzleNum >= PUZZLE_LIMIT)
            {
                return true;
            }
            //leaveapp 30min
            if (DateTimeUtil.ConvertDateTimeInt(DateTime.Now) - lastTimeStamp > TIME_LIMIT)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// mypaege data
        /// </summary>  
        public void Update(JSONNode data)
        {
            // int.Parse throws if the stored background text is not an integer.
            currentBGID = int.Parse((data.GetString(CURRENT_BG)));
            // The old lists are emptied before being replaced, so code still holding a list from
            // GetBgList sees it empty rather than stale.
            bgList.Clear();
            selectItems.Clear();
            leanAvatarIDs.Clear();
            avatar_reward_map.Clear();
            m_lastShowAvatars.Clear();

            bgList = JSON.Deserialize<List<int>>(data.GetString(MP_BG_LIST));
            selectItems = JSON.Deserialize<List<int>>(data.GetString(MP_ITEMS));
            leanAvatarIDs = JSON.Deserialize<List<int>>(data.GetString(MP_LEAN_AVATAR));
        }

        /// <summary>
        /// Groups selectItems by the avatar each item belongs to, keeping selection order and
        /// duplicates; e.g. items 11 and 12 on avatar 1 and item 21 on avatar 2 give {1:[11,12],
        /// 2:[21]}.
        /// </summary>
        public void UpdateAvatarItemMapOfBg(IAvatarItemDic avatarItemDic)
        {
            avatar_items_map.Clear();
            //update avatar_items_map
            int select_id = 0;
            IAvatarItem item;
            int avatar_id = 0;
            for (int i = 0; i < selectItems.Count; i++)
            {
                select_id = selectItems[i];
                item = avatarItemDic.GetAvatarItemByID(select_id);
                avatar_id = item.GetAvatarID();
                if (avatar_items_map.ContainsKey(avatar_id))
                {
                    avatar_items_map[avatar_id].Add(select_id);
                }
                else
                {
                    List<int> avatar_item = new List<int>();
                    avatar_item.Add(select_id);
                    avatar_items_map[avatar_id] = avatar_item;
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty list, for an avatar with no selected items, because
        /// TryGetValue overwrites answer with the default value on a miss; a hit returns the map's
        /// own list.
        /// </summary>
        public List<int> GetAvatatItems(int avatar_id)
        {
            List<int> answer = new List<int>();
            avatar_items_map.TryGetValue(avatar_id, out answer);
            return answer;
        }

        public IDictionary<string, string> Export()
        {
            var offlineData = new Dictionary<string, string>();

            offlineData[CURRENT_BG] = currentBGID.ToString();
            offlineData[MP_BG_LIST] = JSON.Serialize(bgList);
            offlineData[MP_ITEMS] = JSON.Serialize(selectItems);
            offlineData[MP_LEAN_AVATAR] = JSON.Serialize(leanAvatarIDs);
            return offlineData;
        }

        /// <summary>
        /// A hit returns the stored list itself, so changes made by the caller alter the map; a
        /// miss gives a new empty list.
        /// </summary>
        public List<int> GetItemsOfbg(int bg_id)
        {
            if (bg_items_map.ContainsKey(bg_id))
            {
                return bg_items_map[bg_id];
            }
            return new List<int>();
        }

        /// <summary>
        /// Appends without checking for duplicates, and the change is saved only on the next
        /// Export.
        /// </summary>
        public void AddBg(int id)
        {
            bgList.Add(id);
        }

        public List<int> GetBgList()
        {
            return bgList;
        }

        //key:bgid  value icon name
        public List<KeyValuePair<int, string>> GetBgThums(IMP_bgDic bgDic)
        {
            // One pair per owned background, in bgList order, with the icon name looked up in
            // bgDic.
            List<KeyValuePair<int, string>> bgThums = new List<KeyValuePair<int, string>>();
            for (int i = 0; i < bgList.Count; i++)
            {
                int id = bgList[i];
                IMP_bg bg = bgDic.GetBgByID(id);
                KeyValuePair<int, string> BgThum = new KeyValuePair<int, string>(id, bg.icon_name);
                bgThums.Add(BgThum);
            }

            // for test	
#if MYPAGE_TEST_BG
            KeyValuePair<int, string> BgThum1 = new KeyValuePair<int, string>(1, "mypge_bg_001");
            bgThums.Add(BgThum1);
            KeyValuePair<int, string> BgThum2 = new KeyValuePair<int, string>(2, "mypge_bg_002");
            bgThums.Add(BgThum2);
            KeyValuePair<int, string> BgThum3 = new KeyValuePair<int, string>(3, "mypge_bg_003");
            bgThums.Add(BgThum3);
            KeyValuePair<int, string> BgThum4 = new KeyValuePair<int, string>(4, "mypge_bg_004");
            bgThums.Add(BgThum4);
            KeyValuePair<int, string> BgThum5 = new KeyValuePair<int, string>(5, "mypge_bg_001");
            bgThums.Add(BgThum5);
#endif

            return bgThums;
        }

    }

}
