/*
 * The achievements component on the Services object. Unlocks are reported through Social, whose
 * achievements screen shows them; an id is kept (and written to the log) once its report succeeds.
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
            if (string.IsNullOrEmpty(id) || _unlocked.Contains(id))
                return;
            UnityEngine.Social.ReportProgress(id, 100.0, success =>
            {
                if (success && _unlocked.Add(id))
                    Debug.Log("Achievement unlocked: " + id);
            });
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
