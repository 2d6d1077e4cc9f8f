/*
 * The achievements component on the Services object. There is no platform to report to: unlocked
 * ids are kept and written to the log, and the achievements screen goes through Social.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class AchievementsService : MonoBehaviour, IAchievementsService
    {
        private readonly HashSet<string> _unlocked = new HashSet<string>();

        public int amountAdSpins { get; set; }

        public void Unlock(string id)
        {
            if (string.IsNullOrEmpty(id) || !_unlocked.Add(id))
                return;
            Debug.Log("Achievement unlocked: " + id);
        }

        public bool IsUnlocked(string id)
        {
            return _unlocked.Contains(id);
        }

        public void ShowAchievementsUI()
        {
            UnityEngine.Social.ShowAchievementsUI();
        }
    }
}
