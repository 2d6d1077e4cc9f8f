/*
 * Fills one puzzle-picture slot from a mission config and the user's data. SetPic decides whether
 * the goal is hidden, writes the goal and progress text, and plays a reveal tween for a newly
 * earned picture. The pending new-picture IDs are copied from the user into newList and consumed
 * as reveals play. ShowTips and HideTips toggle the tip panel, which stays closed while a reveal
 * is in progress. TweenAlphaEnd hides the cover node once the reveal is over.
 */
using calmefen;
using calmefen.Base;
using System;
using System.Collections.Generic;
using UnityEngine;
using TorreDor;
using static TorreDor.ICommonViewUI;
using Object = UnityEngine.Object;

public class PuzzlePic : MonoBehaviour
{
    public GameObject emptyNode;
    public UILabel goalLabel;
    public UILabel progressLabel;
    public IPuzzleMissionConfig missionConfig;
    public int picId;
    public GameObject tipNode;
    public UILabel tipLabel;
    public GameObject tipBt;

    public GameObject newNode;
    public GameObject shareHideNode;
    public TweenAlpha ta;
    IList<int> newList;
    bool noTip = false;

    public bool SetPic(IPuzzleMissionConfig missionConfig, int picId, bool isGet, bool hide, ILocalizationService localizationService, IUser user, ISettings settings, int bookindex)
    {
        bool playNew = false;
        // The copy is made only when newList is null or empty, so later calls keep removing IDs
        // from the same local copy instead of reloading it.
        if (newList == null || newList.Count == 0)
        {
            newList = new List<int>(user.puzzleNew);
        }
        newNode.SetActive(false);
        this.picId = picId;
        this.missionConfig = missionConfig;
        // An id of 0, or a minimum level above the player's max level, forces the hidden state.
        if (missionConfig.id == 0 || missionConfig.minLevel > settings.maxLevel)
        {
            hide = true;
        }
        // A book index above 50 keeps the tip button even when the slot is hidden. The text check
        // below uses < 50, so at exactly 50 a hidden slot shows its text but not its tip button.
        tipBt.SetActive(!hide || bookindex > 50);
        emptyNode.gameObject.SetActive(true);
        ta.ResetToBeginning();
        ta.enabled = false;
        noTip = false;
        if (hide && bookindex < 50)
        {
            goalLabel.text = "????";
            progressLabel.text = "";
        }
        else
        {
            goalLabel.text = localizationService.GetText(missionConfig.desc, missionConfig.goalPara1);

            // hasItem ends true only when the list is non-empty and none of its items is among the
            // user's gacha items. Owning one listed item is enough to make it false. hasMini
            // follows the same rule with mini levels.
            bool hasItem = true;
            if (missionConfig.items.Count > 0)
            {
                var all = user.gachaData.GetAllItems();
                for (int i = 0; i < missionConfig.items.Count; i++)
                {
                    if (all.Contains(missionConfig.items[i]))
                    {
                        hasItem = false;
                        break;
                    }
                }
            }
            else
            {
                hasItem = false;
            }

            bool hasMini = true;
            if (missionConfig.mini.Count > 0)
            {
                var allMini = user.miniLevelData.GetAllMini();
                for (int i = 0; i < missionConfig.mini.Count; i++)
                {
                    if (allMini.Contains(missionConfig.mini[i]))
                    {
                        hasMini = false;
                        break;
                    }
                }
            }
            else
            {
                hasMini = false;
            }

            if (missionConfig.tips != null)
            {
                tipLabel.text = localizationService.GetText(missionConfig.tips);
            }

            // The missing-item message takes priority over the missing-mini message. Progress is
            // shown only when neither applies.
            if (hasItem)
            {
                progressLabel.text = localizationService.GetText("puzzle_tip_no_item");
            }
            else if (hasMini)
            {
                progressLabel.text = localizationService.GetText("puzzle_tip_no_mini");
            }
            else
            {
                var progress = user.missionData.GetMissionData(missionConfig.id);
                // countType 1 shows the progress value alone. Any other value shows progress
                // against goalPara1.
                if (missionConfig.countType == 1)
                {
                    progressLabel.text = localizationService.GetText("puzzle_mission_ui_progress_onetime", progress);
                }
                else
                {
                    progressLabel.text = localizationService.GetText("puzzle_mission_ui_progress_total", progress, missionConfig.goalPara1);
                }
                // If an earned picture is still in newList, the cover stays visible while the
                // alpha tween plays. Its ID is then removed locally and from both of the user's
                // new lists, and SetPic returns true. An earned picture that was already seen has
                // its cover hidden at once.
                if (isGet)
                {
                    if (newList.Contains(picId))
                    {
                        noTip = true;
                        ta.enabled = true;
                        ta.Play();
                        newList.Remove(picId);
                        user.RemovePuzzleNew(picId);
                        user.RemoveMainPuzzleNew(picId);
                        playNew = true;
                    }
                    else
                    {
                        emptyNode.gameObject.SetActive(false);
                    }
                }
            }
        }
        // Any open tip panel is closed on every refresh.
        HideTips();
        return playNew;
    }

    public void TweenAlphaEnd()
    {
        this.ta.enabled = false;
        emptyNode.gameObject.SetActive(false);
    }

    public void ShowTips()
    {
        // noTip is set while a reveal plays and cleared on the next SetPic, so the tip panel
        // cannot open during the reveal.
        if (noTip)
        {
            return;
        }
        tipNode.SetActive(true);
    }

    public void HideTips()
    {
        tipNode.SetActive(false);
    }

    public void ShareHide(bool hide)
    {
        if (shareHideNode != null)
        {
            shareHideNode.SetActive(!hide);
        }
    }

    public void RemoveNew()
    {
        // Removes the ID only from the local copy; the user's stored new lists are not touched
        // here.
        if (newList != null)
        {
            newList.Remove(picId);
        }
        newNode.SetActive(false);
    }
}
