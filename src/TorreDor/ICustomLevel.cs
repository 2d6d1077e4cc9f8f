/*
 * Updateable settings for one level: energy, background, level number, time limit, and award
 * amounts and types for basic, three-star, first and best results. It also holds a target string,
 * boss name and difficulty. The preparation, retry preparation and stage item lists are read-only,
 * as are the star thresholds and the bless-of-god corner values. A buff dictionary and an activity
 * are attached through settable properties.
 */
using strange.extensions.signal.impl;
using UnityEngine;

using Alsanor.Foundation.Json;
using System.Collections.Generic;

namespace TorreDor
{
    public interface ICustomLevel : IUpdateable
    {
        int energy { get; set; }
        string bg { get; set; }
        int level { get; set; }
        int maxtime { get; set; }
        int basic_award_num { get; set; }
        int star_3_award_num { get; set; }
        string star_3_award_type { get; set; }
        string basic_award_type { get; set; }
        int energy_award { get; set; }
        int coin_award { get; set; }
        int best_char { get; set; }
        int first_award { get; set; }
        int best_award { get; set; }
        string level_target { get; set; }
        string bossName { get; set; }
        int levelDifficulty { get; set; }
        List<Custem_Level_Item> prepareItem { get; }
        List<Custem_Level_Item> prepareItemRetry { get; }
        List<Custem_Level_Item> stageItem { get; }
        List<int> starThresholds { get; }
        IBuffDic buffDic { get; set; }
        IActivity activity { get; set; }

        //神佑一角
        bool isBlessOfGodCorner{ get; }

        /// <summary>
        /// Read-only, like the flag above it.
        /// </summary>
        int blessOfGodCornerTime { get; }

        int triggerBlessOfGodCornerTimes { get; }
    }
}
