/*
 * Fills the shared AppTrackingData object with a snapshot of config version, lives, currencies,
 * gacha tickets, friend points and highest level, plus that level's name. It also sets a reason
 * label taken from the UI screen history, so tracking can tell where the player came from.
 */
using strange.extensions.command.impl;
using UnityEngine;

namespace TorreDor
{
    public class GatherAppTrackingData : Command
    {
        [Inject]
        public AppTrackingData appTracking { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IGeneral general { get; set; }

        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public IUIFlow uiFlow { get; set; }

        public override void Execute()
        {
            appTracking.configVersion = general.configVersion;
            appTracking.lives = user.lives;
            appTracking.currency = user.currency;
            appTracking.softCurrency = user.coin;
            appTracking.maxLevel = user.maxLevelIndex;
            appTracking.gacha_ticket = user.gachaData.gachaTicket;
            appTracking.fp = user.friendPoint;
            // maxLevel is used 1-based: maxLevel 3 reads levels[2]. A value of 0, or one past the
            // list's end, gives an empty name instead of an out-of-range read.
            if (appTracking.maxLevel > 0 && appTracking.maxLevel - 1 < levelList.levels.Count)
            {
                appTracking.maxLevelName = levelList.levels[appTracking.maxLevel - 1].name;
            }
            else
            {
                appTracking.maxLevelName = "";
            }
            appTracking.reason = GetReason(); 
        }

        /// <summary>
        /// Walks the screen history from the last entry back to the first and stops at the first
        /// name that matches. Matching ignores case: "worldmap" gives "World", "extramoves" gives
        /// "out_of_moves" and "addlives" gives "out_of_life". For example, [WorldMap,
        /// ExtraMovesPopup] yields "out_of_moves"; a null list, an empty list or no match gives "".
        /// </summary>
        private string GetReason()
        {
            string reason = "";
            var screenHistory = this.uiFlow.screenStackHistory;
            if (screenHistory != null && screenHistory.Count > 0)
            {
                for (int i = screenHistory.Count - 1; i >= 0; i--)
                {
                    var name = screenHistory[i];
                    // Checked in this order, so a name containing both "worldmap" and "extramoves"
                    // yields "World".
                    if (name.ToLower().Contains("worldmap"))
                    {
                        reason = "World";
                    }
                    else if (name.ToLower().Contains("extramoves"))
                    {
                        reason = "out_of_moves";
                    }
                    else if (name.ToLower().Contains("addlives"))
                    {
                        reason = "out_of_life";
                    }

                    if (reason != "")
                    {
                        break;
                    }
                }
            }

            return reason;
        }
    }
}
