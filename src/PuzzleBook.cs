/*
 * Renders one puzzle book: a run of catalog pages listing each page's progress, followed by
 * picture pages of four pieces each with name, level range and rewards. InitPuzzleView stores the
 * user, mission, localization, reward, settings and mail services that every later method reads,
 * so it must run before any navigation; it then opens page 1 and sets up the book reward and book
 * clear state. Page numbers up to catalogPageNum are catalog pages, and higher numbers are picture
 * pages addressed through pageId. Page buttons and award claims go through LockUI, which ignores
 * input for half a second after each accepted press.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorreDor;

public class PuzzleBook : MonoBehaviour
{
    public int bookIndex;

    public GameObject pageNode;
    public GameObject preBt;
    public GameObject nextBt;

    public UIGrid catalogGrid;
    public GameObject catalogPref;
    public GameObject catalogNode;
    public GameObject pageClearNode;

    public UILabel bookTitle;
    public UILabel completeLabel;

    public UILabel cornerName;
    public UILabel cornerPicNum;

    public UISprite rewardIcon1;
    public UISprite rewardIcon2;
    public UISprite rewardIcon3;
    public UILabel rewardNum1;
    public UILabel rewardNum2;
    public UILabel rewardNum3;
    public GameObject hideNode;
    public GameObject picPref;
    public UILabel levelLimit;
    public GameObject hasBookAwardNode;
    public GameObject noBookAwardNode;

    public GameObject hasPageAwardNode;
    public GameObject noPageAwardNode;

    public GameObject clearHideNode;

    public Animator bookClearAnimator;
    public GameObject bookClear;

    public Animator pageClearAnimator;
    public GameObject pageClear;

    public Action<bool> onGetAward;

    public UITexture picTexture;
    public PuzzlePic[] puzzlePicsGroup;
    public GameObject catalogRewardNode;

    public GameObject shareGif1;
    public GameObject shareGif2;    
    private Transform cornerNameTrans;

    private const string PIC_DIR = "Materials/puzzle/";

    List<PuzzlePic> puzzlePics;

    /// <summary>
    /// Combines book and picture page, e.g. bookIndex 3, catalogPageNum 1, currPageIndex 4 gives 30
    /// + 4 - 1 = 33. ShowClear, SetPageReward and GetPageAward add 2000 to it for their keys; on a
    /// catalog page the result is not a picture page.
    /// </summary>
    public int pageId
    {
        get { return bookIndex*10 + currPageIndex - catalogPageNum; }
    }

    /// <summary>
    /// totalPage counts catalog and picture pages together; both values are set from outside this
    /// class.
    /// </summary>
    public int totalPage;
    public int catalogPageNum;

    public UIButton GMButtonShowAllPuzzle;

    public void InitPuzzleView(IUser user, IPuzzleMissionConfigList missionConfigList, ILocalizationService _localizationService, IRewardDic rewardDic, ISettings settings, ILocalMailDic localMail)
    {
        this.settings = settings;
        // The templates stay hidden so only instantiated copies appear.
        catalogPref.SetActive(false);
        picPref.SetActive(false);

        // catalog_num is the number of picture pages, each holding four pieces; the percentage and
        // the book-clear test rely on that.
        catalog_num = totalPage - catalogPageNum;

        this.rewardDic = rewardDic;
        localMailDic = localMail;

        // Once maxLevelIndex reaches bookIndex*60 all five pages count; otherwise, e.g.
        // maxLevelIndex 30, (30 % 60) / 12 + 1 gives 3.
        if (user.maxLevelIndex >= bookIndex*60)
        {
            maxPage = 5;
        }
        else
        {
            maxPage = (user.maxLevelIndex%60)/12 + 1;
        }
        pageNode.SetActive(false);
        catalogNode.SetActive(false);
        bookTitle.text = _localizationService.GetText("theme_name_" + bookIndex);
        int totalPicNum = user.TotalPuzzlePicOfBook(bookIndex);
        // Pieces owned over pieces possible: 25 is 100 / 4, so 13 pieces over 5 pages gives
        // 13*25/5 = 65%, truncated by integer division.
        completeLabel.text = totalPicNum * 25 / catalog_num + "%";
        localizationService = _localizationService;

        if (gridTrans == null)
        {
            gridTrans = catalogGrid.transform;
        }
        // ShowPage reads user and missionConfigList, so these must be stored before it is called.
        this.user = user;
        this.missionConfigList = missionConfigList;

        ShowPage(1);

        bool isBookClear = totalPicNum == catalog_num * 4;
        // The book award is claimable only when every piece is owned and the user still holds the
        // award keyed 1000 + bookIndex; the property setter also switches the has/no award nodes.
        hasBookReward = isBookClear && user.HasPuzzleAward(1000 + bookIndex);
        SetBookReward();
        ShowClear(true, isBookClear);

        if (GMButtonShowAllPuzzle != null)
            GMButtonShowAllPuzzle.gameObject.SetActive(false);
    }

    private void ShowClear(bool isBook, bool isClear)
    {
        Animator clearAnimator = isBook ? bookClearAnimator : pageClearAnimator;
        GameObject clearNode = isBook ? bookClear : pageClear;
        // The book and page paths share these objects in turn, so both are hidden first; a page
        // switch then never leaves the previous page's clear state on screen.
        clearAnimator.gameObject.SetActive(false);
        clearNode.SetActive(false);

        if(!isClear)
        {
            return;
        }

        // Keys match the award keys: bookIndex + 1000 for the book, pageId + 2000 for a page.
        var clearValue = isBook ? bookIndex + 1000 : pageId + 2000;
        // A first clear plays the animation after 0.8 s (book) or 0.1 s (page), then 0.8 s later
        // shows the static node and hides the animator. The new flags are removed at once, so
        // later visits go straight to the static node.
        if (user.HasPuzzleNew(clearValue))
        {
            float delay = isBook ? 0.8f : 0.1f;
            // The page number is captured when the steps are queued; page steps do nothing if the
            // user has navigated away, so another page's clear state is not overwritten.
            int shownPage = currPageIndex;
            Loom.QueueOnMainThread(() =>
            {
                if (!isBook && currPageIndex != shownPage)
                {
                    return;
                }
                clearAnimator.gameObject.SetActive(true);
                clearAnimator.enabled = true;
            }, delay);

            Loom.QueueOnMainThread(() =>
            {
                if (!isBook && currPageIndex != shownPage)
                {
                    return;
                }
                clearNode.SetActive(true);
                clearAnimator.gameObject.SetActive(false);
            }, delay + 0.8f);

            user.RemovePuzzleNew(clearValue);
            user.RemoveMainPuzzleNew(clearValue);
        }
        else
        {
            clearNode.SetActive(true);
        }
    }

    public void ShowNextPage()
    {
        // LockUI refuses the press while an earlier one is still locked or the book is inactive in
        // the hierarchy.
        if (!LockUI())
        {
            return;
        }

        // The same bounds drive nextBt and preBt in ShowPage, so a locked-through press at either
        // end does nothing.
        if (currPageIndex < totalPage)
        {
            ShowPage(currPageIndex + 1);
        }
    }

    public void ShowPrePage()
    {
        if (!LockUI())
        {
            return;
        }

        if (currPageIndex > 1)
        {
            ShowPage(currPageIndex - 1);
        }
    }

    private int catalog_num;
    private bool _hasBookReward;

    public void OnCatalogClick(PuzzleCatalog catalog)
    {
        // Catalog entries are 1-based and come after the catalog pages, e.g. catalogPageNum 1 and
        // entry 2 open page 3; this path is not guarded by LockUI.
        int startPageIndex = this.catalogPageNum + catalog.pageIndex;

        if (startPageIndex <= totalPage)
        {
            ShowPage(startPageIndex);
        }
    }

    public void GMOnClickShowAllPuzzle()
    {
    }

    private void ShowPage(int page)
    {
        // Set before building, because pageId and ShowClear's queued steps read it.
        currPageIndex = page;

        if (currPageNode != null)
        {
            currPageNode.SetActive(false);
        }

        // Pages 1..catalogPageNum share catalogNode; every higher page reuses the single pageNode,
        // refilled by ShowPics.
        if (catalogPageNum >= page)
        {
            currPageNode = catalogNode;
            ShowCatalogBase();
        }
        else 
        {
            currPageNode = pageNode;
            ShowPics();
        }
        currPageNode.SetActive(true);

        nextBt.SetActive(currPageIndex < totalPage);
        preBt.SetActive(currPageIndex > 1);

        DefaultButton.audioService.Play(AudioId.MailBoxOpen);
    }

    private void ShowCatalogBase()
    {
        // The five entries are created once and reused; later calls only refresh their contents.
        if (catalogs == null)
        {
            catalogs = new List<PuzzleCatalog>();

            for (int i = 1; i <= 5; i++)
            {
                var page = Instantiate(catalogPref);

                if (page != null)
                {
                    // Copies without a PuzzleCatalog are destroyed and left out of the list.
                    var p = page.GetComponent<PuzzleCatalog>();
                    if (p != null)
                    {
                        page.name = i.ToString();
                        var trans = page.transform;
						trans.parent = gridTrans;
						trans.localScale = Vector3.one;
                        
						p.pageIndex = i;

                        page.SetActive(true);
                        catalogs.Add(p);
                    }
                    else
                    {
                        Destroy(page);
                    }
                }
            }
            // Asks the grid to lay out the new children on its next update.
            catalogGrid.repositionNow = true;
        }

        int currPicIndex = 0;
        int currGetNum = 0;
        int currIndex = 0;
        IPuzzleMissionConfig mission = null;
        foreach (var catalog in catalogs)
        {
            // Entries past catalog_num are hidden, e.g. with 3 picture pages only entries 1 to 3
            // show.
            if (currPicIndex >= catalog_num)
            {
                catalog.gameObject.SetActive(false);
            }
            else
            {
                // Page key and first-piece mission, e.g. book 2 entry 3 gives page 23 and mission
                // 231.
                currIndex = bookIndex * 10 + catalog.pageIndex;
                currGetNum = user.TotalPuzzlePicOfPage(currIndex);
                mission = missionConfigList.GetPuzzleMission(currIndex*10 + 1);
                // && binds before ||: the page is locked when the user's next level is below the
                // mission minimum in books under 50, or in any book when that minimum exceeds
                // settings.maxLevel.
                bool isLock = user.maxLevelIndex + 1 < mission.minLevel && bookIndex < 50 || mission.minLevel > settings.maxLevel;
                // The new badge needs both a new flag and at least one owned piece.
                catalog.SetCurrLevel(isLock, mission, bookIndex, localizationService, user.HasNewOfPage(currIndex) && currGetNum > 0);
                catalog.SetGoal(currGetNum);
                catalog.gameObject.SetActive(true);
            }
            currPicIndex++;
        }
    }

    /// <summary>
    /// 设定图鉴奖励
    /// </summary>
    private void SetBookReward()
    {
        // Books above 50 show no book reward.
        if (bookIndex > 50)
        {
            catalogRewardNode.SetActive(false);
            return;
        }

        catalogRewardNode.SetActive(true);
        // Item IDs are 1001 and 1002 plus bookIndex*10, e.g. book 3 gives 1031 and 1032;
        // GetBookAward uses the same numbers as mail keys.
        var reward1 = rewardDic.GetItemByID(1001 + bookIndex * 10);
        var reward2 = rewardDic.GetItemByID(1002 + bookIndex * 10);

        // A lone second reward moves into slot 1, so shown rewards start from the first slot.
        if (reward1 == null)
        {
            reward1 = reward2;
            reward2 = null;
        }

        if (reward1 != null)
        {
            rewardIcon1.spriteName = reward1.icon;
            rewardNum1.text = "x" + reward1.num;
        }

        if (reward2 != null)
        {
            rewardIcon2.spriteName = reward2.icon;
            rewardNum2.text = "x" + reward2.num;
        }

        rewardIcon1.gameObject.SetActive(reward1 != null);
        rewardNum1.gameObject.SetActive(reward1 != null);
        rewardIcon2.gameObject.SetActive(reward2 != null);
        rewardNum2.gameObject.SetActive(reward2 != null);
    }

    private void SetPageReward()
    {
        // The page reward is found through the mail "puzzle_" + (2000 + pageId), whose reward_id
        // selects the item; with no item, icon 3 and count 3 keep their earlier values.
        var mail = localMailDic.GetMailByID("puzzle_" + (2000 + pageId));
        var reward = rewardDic.GetItemByID(mail.reward_id);
        if (reward != null)
        {
            rewardIcon3.spriteName = reward.icon;
            rewardNum3.text = "x" + reward.num;
        }
    }

    void InitPics()
    {
        // The list is built once from the Inspector array, and later calls keep it.
        if (puzzlePics != null)
        {
            return;
        }
        if (puzzlePicsGroup != null)
        {
            puzzlePics = new List<PuzzlePic>(puzzlePicsGroup);
        }
    }

    public void OnClose()
    {

    }

    private void ShowPics()
    {
        if (cornerNameTrans == null)
        {
            cornerNameTrans = cornerName.gameObject.transform;
        }
        InitPics();

        // 1 for the first picture page after the catalog.
        int currIndex = currPageIndex - catalogPageNum;

        picTexture.gameObject.SetActive(true);
        // Texture and mission IDs, e.g. book 3 page 2 gives picNum 320, texture
        // "Materials/puzzle/320" and first mission 321.
        var picNum = bookIndex * 100 + currIndex * 10;
        picTexture.mainTexture = calmefen.ResourcesEx.LoadResourcesOrLocal<Texture>(PIC_DIR + picNum);

        var mission = missionConfigList.GetPuzzleMission(picNum + 1);
        // Unlike the catalog, a page here also counts as locked when the mission's maxLevel is 0,
        // in any book.
        bool isLock = user.maxLevelIndex + 1 < mission.minLevel && bookIndex < 50  || mission.maxLevel == 0;
        // Locked pages in books under 50 hide the name behind a placeholder and shift the label
        // sideways.
        if (isLock && bookIndex < 50)
        {
            cornerName.text = "????";
            cornerNameTrans.localPosition = new Vector3(65, 680);
        }
        else
        {
            cornerName.text = localizationService.GetText(string.Format("mapcorner{0}_{1}", bookIndex, currIndex));
            cornerNameTrans.localPosition = new Vector3(0, 680);
        }

        // hideNode is shown for unlocked pages and for every book above 49.
        hideNode.SetActive(!isLock || bookIndex > 49);

        int totalNum = user.TotalPuzzlePicOfPage(bookIndex * 10 + currIndex);
        // Four owned pieces make a cleared page.
        isPageClear = totalNum == 4;
        pageClearNode.SetActive(isPageClear);
        clearHideNode.SetActive(!isPageClear);
        cornerPicNum.text = totalNum.ToString();

        bool needSave = false;

        // Piece i gets ID picNum + i + 1; any true return from SetPic leads to one SavePlayerPrefs
        // call after the loop instead of one per piece.
        for (int i = 0; i < puzzlePics.Count; i++)
        {
            picNum = bookIndex * 100 + currIndex*10 + i + 1;

            mission = missionConfigList.GetPuzzleMission(picNum);
            needSave |= puzzlePics[i].SetPic(mission, picNum, user.IsGetPuzzlePic(bookIndex, currIndex, i + 1), isLock, localizationService, user, settings, bookIndex);
        }

        if (needSave)
        {
            user.SavePlayerPrefs();
        }

        // mission now holds the last one fetched in the loop, so the level-limit text comes from
        // the last piece.
        if (mission != null)
        {
            int minLevel = mission.minLevel;
            int maxLevel = mission.maxLevel;
            // Event levels use a text key built from the raw range. Other levels use a shared key
            // with the range as arguments, shifted when the minimum is at or above 10000, e.g.
            // 10050 gives 1010.
            if(LevelType.IsEventLevel(mission.minLevel))
            {
                levelLimit.text = localizationService.GetText(string.Format("event_puzzle_limit_{0}_{1}", minLevel, maxLevel));
            }
            else 
            {
                if(mission.minLevel >= 10000)
                {
                    //主线拼图特殊处理索引-9040
                    minLevel = minLevel - 9040;
                    maxLevel = maxLevel - 9040;
                }
                levelLimit.text = localizationService.GetText("puzzle_mission_ui_lvl_limit", minLevel, maxLevel);
            }
        }

        // The page award is claimable only when the page is cleared and the user still holds award
        // 2000 + pageId.
        var hasClearAward = isPageClear && user.HasPuzzleAward(2000 + pageId);
        hasPageReward = hasClearAward;
        // Shown for a cleared page whose award is no longer held.
        noPageAwardNode.SetActive(isPageClear && !hasClearAward);
        SetPageReward();
        ShowClear(false, isPageClear);

        UpdateShareGift();
    }

    public void ShareHide(bool hide)
    {
        // Before the first picture page is built there are no pieces, so nothing happens.
        if (puzzlePics == null)
        {
            return;
        }
        var count = puzzlePics.Count;
        for (int i = 0; i < count; i++)
        {
            puzzlePics[i].ShareHide(hide);
        }
    }

    public void UpdateShareGift()
    {
        // Both share markers show until the user has shared this pageId, and stay hidden while no
        // user is set.
        bool hasShareGift = user != null && !user.IsPageShare(pageId);
        shareGif1.SetActive(hasShareGift);
        shareGif2.SetActive(hasShareGift);
    }

    public void GetPageAward()
    {
        if (!LockUI())
        {
            return;
        }

        if (hasPageReward)
        {
            // The flag is cleared first so a second press cannot claim twice. The claim adds the
            // page's mail, removes its award key and reports false to onGetAward; the book claim
            // reports true.
            hasPageReward = false;
            noPageAwardNode.SetActive(isPageClear);
            user.AddLocalMail("puzzle_" + (2000 + pageId));
            user.RemovePuzzleAward(2000 + pageId);

            if(onGetAward != null)
            {
                onGetAward(false);
            }
        }
    }

    public void GetBookAward()
    {
        if (!LockUI())
        {
            return;
        }

        if (hasBookReward)
        {
            hasBookReward = false;
            // Both reward mails are added and award 1000 + bookIndex is removed, matching the IDs
            // in SetBookReward.
            user.AddLocalMail("puzzle_" + (1001 + bookIndex * 10));
            user.AddLocalMail("puzzle_" + (1002 + bookIndex * 10));
            user.RemovePuzzleAward(1000 + bookIndex);

            if (onGetAward != null)
            {
                onGetAward(true);
            }
        }
    }

    bool _isAcceptInput = true;

    protected bool LockUI(float delayTime = 0.5f)
    {
        // A coroutine cannot start on an inactive object, so the lock is reset and the press
        // refused instead of staying locked forever.
        if (!this.gameObject.activeInHierarchy)
        {
            _isAcceptInput = true;
            return false;
        }

        // Accepts at most one press per delayTime; DelayUnlockUI reopens input afterwards.
        if (_isAcceptInput)
        {
            _isAcceptInput = false;
            StartCoroutine(DelayUnlockUI(delayTime));
            return true;
        }
        else
        {
            return false;
        }
    }

    protected IEnumerator DelayUnlockUI(float lockTime)
    {
        yield return new WaitForSeconds(lockTime);
        _isAcceptInput = true;
    }

    private IUser user;
    private ISettings settings;
    private IPuzzleMissionConfigList missionConfigList;
    private List<PuzzleCatalog> catalogs;
    private GameObject currPageNode;
    private Transform gridTrans;
    private ILocalizationService localizationService;

    /// <summary>
    /// 1-based over catalog and picture pages together.
    /// </summary>
    public int currPageIndex;
    private int maxPage;
    private IRewardDic rewardDic;
    private ILocalMailDic localMailDic;

    /// <summary>
    /// The setter keeps hasBookAwardNode and noBookAwardNode in step with the flag.
    /// </summary>
    private bool hasBookReward
    {
        get { return _hasBookReward; }
        set
        {
            _hasBookReward = value;
            hasBookAwardNode.SetActive(value);
            noBookAwardNode.SetActive(!value);
        }
    }

    private bool isPageClear;

    private bool _hasPageReward;

    /// <summary>
    /// Unlike the book flag, only hasPageAwardNode follows this value; callers set noPageAwardNode
    /// themselves.
    /// </summary>
    private bool hasPageReward
    {
        get { return _hasPageReward; }
        set { 
            _hasPageReward = value;
            hasPageAwardNode.SetActive(value);
        }
    }
}
