/*
 * Shows one catalog entry for a puzzle page. SetCurrLevel sets the new badge, the corner art and
 * the title, and replaces the title with an unlock hint for unavailable pages. SetGoal shows
 * either the clear mark or the count of owned pieces.
 */
using UnityEngine;

public class PuzzleCatalog : MonoBehaviour
{
    public GameObject normalNode;
    public GameObject clearNode;
    public UILabel goalLabel;
    public UISprite cornerSprite;
    public int pageIndex;
    public UILabel themeTitle;
    public GameObject newNode;

    int currBook = -1;

    public void SetCurrLevel(bool isLock, TorreDor.IPuzzleMissionConfig missionConfig, int currBook, TorreDor.ILocalizationService localizationService, bool hasNew)
    {
        newNode.SetActive(hasNew);

        if (this.currBook != currBook)
        {
            // The sprite name joins book and entry, e.g. book 2 entry 3 gives "corner_23".
            cornerSprite.spriteName = "corner_" + (currBook * 10 + pageIndex);

            themeTitle.text = localizationService.GetText(string.Format("mapcorner{0}_{1}", currBook, pageIndex));
        }

        // A maxLevel of 0 takes precedence over the lock and shows "??" in the unlock hint.
        if(missionConfig.maxLevel == 0)
        {
            themeTitle.text = localizationService.GetText("puzzle_mission_page_unlock_label", new object[] {"??"});
        }
        else if(isLock && currBook < 50)
        {   
        
            // The level shown is adjusted: main levels at or above 10000 drop by 9040, e.g. 10050
            // gives 1010, and event levels at or above 13000 drop by 10000, e.g. 13005 gives 3005.
            int level = missionConfig.minLevel;
            if(LevelType.IsMainLevel(level))
            {
                if(level >= 10000)
                {
                    //主线拼图特殊处理索引-9040
                    level = level - 9040;
                }
            }
            else if(LevelType.IsEventLevel(level))
            {
                if(level >= 13000)
                {
                    level = level - 10000;
                }
            }
            
            themeTitle.text = localizationService.GetText("puzzle_mission_page_unlock_label", new object[] {level});
        }
    }

    public void SetGoal(int currGet, int total = 4)
    {
        // Without either node nothing is changed; total defaults to four pieces per page.
        if(clearNode == null || goalLabel == null)
        {
            return;
        } 

        if (currGet >= total)
        {
            clearNode.SetActive(true);
            goalLabel.gameObject.SetActive(false);
        }
        else
        {
            clearNode.SetActive(false);
            goalLabel.gameObject.SetActive(true);
            goalLabel.text = currGet.ToString();
        }
    }
}
