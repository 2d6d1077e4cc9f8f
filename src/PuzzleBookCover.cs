/*
 * Shows one book's state: locked or open, new or gift badge, and a clear mark or done percentage.
 * Awake makes the book's button call OpenBook with this cover.
 */
using TorreDor;
using UnityEngine;

public class PuzzleBookCover : MonoBehaviour
{

    public GameObject normalNode;
    public GameObject emptyNode;
    public GameObject clearNode;
    public UILabel goalLabel;

    public int bookIndex;

    public GameObject newNode;
    public GameObject shareGiftTip;

    private TorreDor.PuzzleView puzzleView;

    void Awake()
    {
        puzzleView = FindObjectOfType<PuzzleView>();
        var onClick = new EventDelegate(puzzleView, "OpenBook");
        // OpenBook is bound by name, and its first argument is this cover.
        onClick.parameters[0] = new EventDelegate.Parameter(this);

        if (GetComponentInChildren<UIButton>() == null)
        {
            return;
        }
        GetComponentInChildren<UIButton>().onClick.Add(onClick);
    }

    //未解锁的显示空缺图片；
    public void SetCurrLevel(TorreDor.IThemeLevel theme, int currLevel, bool hasNew, bool hasShareGift, bool isVisible)
    {
        newNode.SetActive(hasNew);
        // The new badge wins: the gift tip shows only when there is a gift and no new badge.
        shareGiftTip.SetActive((!hasNew) && hasShareGift);// 可获得时显示提示图标；
        // Books past index 50 count as unlocked at any level; start_level 30, currLevel 29 and
        // bookIndex 3 show the empty node.
        if (currLevel >= theme.start_level || bookIndex > 50)
        {
            if (isVisible)
            {
                normalNode.SetActive(true);
                emptyNode.SetActive(false);
            }
            else
            {
                normalNode.SetActive(false);
                emptyNode.SetActive(false);
            }
        }
        else
        {
            normalNode.SetActive(false);
            emptyNode.SetActive(true);
        }
    }

    //每本书标记了the cup拿到的个数；
    public void SetGoal(int currGet, int total)
    {
        if (clearNode == null || goalLabel == null)
        {
            return;
        }
            
        // 0 of 0 counts as cleared.
        if (currGet == total)
        {
            clearNode.SetActive(true);
            goalLabel.gameObject.SetActive(false);
        }
        else
        {
            clearNode.SetActive(false);
            goalLabel.gameObject.SetActive(true);
            // Integer division rounds down: 3 of 8 gives 300 / 8 = 37, shown as "37%".
            goalLabel.text = (currGet * 100 / total) + "%";
        }
    }
}
