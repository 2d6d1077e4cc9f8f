/*
 * Doubles coin rewards during a server-configured event. UpdateFromServer fills a static list,
 * shared by all callers, from a type-32 activity's comma-separated argument string.
 * GetMultipleCoin later reads that list together with the server time, the current fight avatar
 * and the current level, so coins are doubled only after a valid update has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace TorreDor
{

    // 一阶段双倍金币活动，目前只支持单阶段活动（代码里面不支持多个）
    public class FirstCoinMultiple
    {
        // coinmultiple02=2018-04-06 00:00:00,2018-05-09 23:59:59,1002,70,300    
        private static List<CoinMultipleInfo> coinMultipleInfos = new List<CoinMultipleInfo>();

        /// <summary>
        /// One parsed group: the time window, the avatar type index that must be in use, and the
        /// inclusive level range.
        /// </summary>
        private class CoinMultipleInfo
        {
            public DateTime startTime;
            public DateTime overTime;
            public int needAvatarType;
            public int itemLevelMin;
            public int itemLevelMax;
        }

        public static void UpdateFromServer(IActivity activity)
        {
            // Other activity types leave the stored list untouched.
            if (32 != activity.type)
            {
                return;
            }

            // 每5个一组
            var argsCountEveryGroup = 5;
            var args = activity.arg.Split(',');
            // This check runs before clearing, so a malformed string keeps the groups from the
            // previous update.
            if (args.Length % argsCountEveryGroup != 0)
            {
                Debug.LogError("CoinMultipleInfo UpdateFromServer error: args format length error, length=" + args.Length + "arg=" + activity.arg);
                return;
            }

            coinMultipleInfos.Clear();
            // Each group holds five values: start time, end time, avatar id, minimum level and
            // maximum level. Ten values give two groups.
            var count = args.Length / argsCountEveryGroup;
            for (var i = 0; i < count; i++)
            {
                var coinMultiple = new CoinMultipleInfo();
                try
                {
                    coinMultiple.startTime = DateTime.Parse(args[i * argsCountEveryGroup]);
                    coinMultiple.overTime = DateTime.Parse(args[i * argsCountEveryGroup + 1]);
                    // Stored as a type index. Any id below CHARACTER_NUM_LIMIT gives 0, which
                    // matches every avatar in GetMultipleCoin.
                    coinMultiple.needAvatarType = int.Parse(args[i * argsCountEveryGroup + 2]) / CharacterConstants.CHARACTER_NUM_LIMIT;
                    coinMultiple.itemLevelMin = int.Parse(args[i * argsCountEveryGroup + 3]);
                    coinMultiple.itemLevelMax = int.Parse(args[i * argsCountEveryGroup + 4]);
                }
                catch (Exception e)
                {
                    Debug.LogError("CoinMultipleInfo UpdateFromServer error: e=" + e + " start=" + args[i * argsCountEveryGroup] + " end=" + args[i * argsCountEveryGroup + 1]);
                    // Stops at the first bad group; groups parsed before it stay in the list, and
                    // later ones are dropped.
                    break;
                }
                coinMultipleInfos.Add(coinMultiple);
            }
        }

        public static int GetMultipleCoin(int coin)
        {
            var user = ModelInstance.Instance.user;
            var levelListService = ModelInstance.Instance.levelListService;
            // server time
            var timeNow = ModelInstance.Instance.pitayaService.nowDate;
            for (var i = 0; i < coinMultipleInfos.Count; i++)
            {
                var coinMultipleInfo = coinMultipleInfos[i];
                // Only the first group whose avatar type matches, or that accepts any avatar, is
                // checked; later groups are never consulted.
                if (user.avatarData.currentFightAvatarID / CharacterConstants.CHARACTER_NUM_LIMIT == coinMultipleInfo.needAvatarType
                   ||coinMultipleInfo.needAvatarType == 0)
                {
                    // currentLevelIndex is zero-based, so index 9 is compared as level 10 against
                    // the configured range.
                    var level = levelListService.currentLevelIndex + 1;
                    // Both the time and level bounds are inclusive. With a range of 5 to 20 and
                    // level 10 inside the window, 50 coins become 100.
                    if (timeNow >= coinMultipleInfo.startTime 
                        && timeNow <= coinMultipleInfo.overTime 
                        && level >= coinMultipleInfo.itemLevelMin && level <= coinMultipleInfo.itemLevelMax)
                    {
                        return coin * 2;
                    }
                    return coin;
                }
            }

            return coin;
        }
    }
}
