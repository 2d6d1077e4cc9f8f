/*
 * Shows or hides a heart badge for unlimited lives or a free-lives event, re-checking the player's
 * status about every 30 frames after a check on enable. Unlimited lives take priority over the
 * event: the label key is switched to match whichever applies, and the badge is hidden when
 * neither does.
 */
using UnityEngine;

public class InfiniteHeartComponent_PreStart : MonoBehaviour
{
    public static string InfiniteHeart = "infinite_heat_key";
    public static string ActivityFreeHeart = "event_onigili_free";

    public GameObject infiniteHeartNode;

    /// <summary>
    /// Frame countdown between status checks; Update resets it to 30 after each refresh.
    /// </summary>
    int count = 3 * 10;

    TorreDor.LocalizationLabel mLabel = null;
    void OnEnable()
    {
        mLabel = GetComponentInChildren<TorreDor.LocalizationLabel>();
        UpdateRemainTime();
    }

    void UpdateRemainTime()
    {
        // With no user loaded, the method returns early and leaves the badge and label as they
        // were.
        if (TorreDor.ModelInstance.Instance.user == null)
        {
            return;
        }

        if (TorreDor.ModelInstance.Instance.user.HasInfiniteHeart())
        {
            if (mLabel != null)
            {
                mLabel.label_key = InfiniteHeart;
            }
            infiniteHeartNode.SetActive(true);
        }
        else
        {
            // Only checked when the user has no unlimited lives, so the event key never overrides
            // the unlimited-lives key.
            if (GetFreeEneryStatus())
            {
                if (mLabel != null)
                {
                    mLabel.label_key = ActivityFreeHeart;
                }
                infiniteHeartNode.SetActive(true);
            }
            else
            {
                infiniteHeartNode.SetActive(false);
            }
        }
    }
    void Update()
    {
        count--;
        if (count <= 0)
        {
            UpdateRemainTime();
            count = 3 * 10;
        }
    }

    #region CN only

    bool GetFreeEneryStatus()
    {
        // The level index is zero-based, so index 4 becomes level 5; a pair (3, 7) then matches
        // because both bounds are inclusive.
        var levelId = TorreDor.ModelInstance.Instance.levelListService.currentLevelIndex + 1;
        var activityFreeEnergy = false;
        if (TorreDor.ModelInstance.Instance.acitivtyConfigService.freeEnergy)
        {
            // The first matching range stops the search; when the event flag is off, no range is
            // checked and the result is false.
            foreach (var freeEnergyLevelPair in TorreDor.ModelInstance.Instance.acitivtyConfigService.freeEnergyLevelPairs)
            {
                if (levelId >= freeEnergyLevelPair.Key && levelId <= freeEnergyLevelPair.Value)
                {
                    activityFreeEnergy = true;
                    break;
                }
            }
        }

        return activityFreeEnergy;
    }

    #endregion
}
