/*
 * The puzzle album screen: a shelf of book covers and, when a cover is pressed, the open book.
 * InitPuzzleView takes the player and the puzzle configuration and lays out the covers: each shows
 * whether its theme is reached, a "new" or share-gift badge and how many of its pictures are
 * collected. Event books (index above 50) are on the shelf only while an event is on (SetEvent);
 * when the screen is opened from the event map, the event book opens at once. OpenBook (the covers'
 * buttons) opens a reached book; closing goes back from a book to the shelf and from the shelf out
 * of the screen (onClose). SwitchTo shows one page node of the screen and hides the others.
 * LASTPLAYLEVEL is the preference under which the last level played before opening is kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class PuzzleView : WireableView, IPuzzleView
    {
        public const string LASTPLAYLEVEL = "LastPlayLevel";

        private const int EVENT_BOOK_START = 50;
        private const int PAGES_PER_BOOK = 5;
        private const int PICS_PER_PAGE = 4;

        public GameObject shelfNode;
        public PuzzleBookCover[] covers;
        public PuzzleBook[] books;

        public event Action onClose;
        public event Action onShare;
        public event Action<bool> onGetAward;
        public event Action<string, string, int> onSNSShare;

        public ILocalizationService localizationService { get; set; }

        private IUser _user;
        private IPuzzleMissionConfigList _missionConfigList;
        private IRewardDic _rewardDic;
        private ISettings _settings;
        private ILocalMailDic _localMail;
        private bool _isEventOn;
        private PuzzleBook _openBook;

        public void InitPuzzleView(IUser user, IPuzzleMissionConfigList missionConfigList, IRewardDic rewardDic, ISettings settings, IUIFlow uiFlow, IActivityConfig activityConfig, ILocalMailDic localMail)
        {
            _user = user;
            _missionConfigList = missionConfigList;
            _rewardDic = rewardDic;
            _settings = settings;
            _localMail = localMail;
            SwitchTo(shelfNode);
            RefreshCovers();
        }

        public void SetEvent(bool isEventOn, int eventLevel, bool isOnEventMap)
        {
            _isEventOn = isEventOn;
            RefreshCovers();
            if (isEventOn && isOnEventMap)
            {
                foreach (PuzzleBookCover cover in covers)
                {
                    if (cover != null && cover.bookIndex > EVENT_BOOK_START)
                    {
                        OpenBook(cover);
                        break;
                    }
                }
            }
        }

        public void UpdateShareGift()
        {
            if (_openBook != null)
            {
                _openBook.UpdateShareGift();
            }
            RefreshCovers();
        }

        public void SwitchTo(GameObject node)
        {
            if (shelfNode != null)
            {
                shelfNode.SetActive(shelfNode == node);
            }
            foreach (PuzzleBook book in books)
            {
                if (book != null)
                {
                    book.gameObject.SetActive(book.gameObject == node);
                }
            }
            if (node != null && !node.activeSelf)
            {
                node.SetActive(true);
            }
        }

        public void OpenBook(PuzzleBookCover cover)
        {
            if (_user == null || cover == null || !IsReached(cover.bookIndex) || !LockUI())
            {
                return;
            }
            PuzzleBook book = FindBook(cover.bookIndex);
            if (book == null)
            {
                return;
            }
            _openBook = book;
            SwitchTo(book.gameObject);
            book.onGetAward = OnGetAward;
            book.InitPuzzleView(_user, _missionConfigList, localizationService, _rewardDic, _settings, _localMail);
        }

        public void OnClose()
        {
            if (_openBook != null)
            {
                _openBook.onGetAward = null;
                _openBook = null;
                SwitchTo(shelfNode);
                RefreshCovers();
                return;
            }
            if (onClose != null)
            {
                onClose();
            }
        }

        public void OnShare()
        {
            if (onShare != null)
            {
                onShare();
            }
        }

        private void OnGetAward(bool isBookAward)
        {
            if (onGetAward != null)
            {
                onGetAward(isBookAward);
            }
        }

        private void RefreshCovers()
        {
            if (_user == null || covers == null)
            {
                return;
            }
            foreach (PuzzleBookCover cover in covers)
            {
                if (cover == null)
                {
                    continue;
                }
                int bookIndex = cover.bookIndex;
                IThemeLevel theme = FindTheme(bookIndex);
                bool isEventBook = bookIndex > EVENT_BOOK_START;
                bool isVisible = isEventBook ? _isEventOn : (theme == null || theme.isVisible);
                cover.gameObject.SetActive(isVisible);
                if (theme != null)
                {
                    cover.SetCurrLevel(theme, _user.maxLevelIndex + 1, _user.HasNewOfBook(bookIndex), HasShareGift(bookIndex), isVisible);
                }
                cover.SetGoal(_user.TotalPuzzlePicOfBook(bookIndex), PAGES_PER_BOOK * PICS_PER_PAGE);
            }
        }

        private bool IsReached(int bookIndex)
        {
            if (bookIndex > EVENT_BOOK_START)
            {
                return _isEventOn;
            }
            IThemeLevel theme = FindTheme(bookIndex);
            return theme == null || _user.maxLevelIndex + 1 >= theme.start_level;
        }

        private bool HasShareGift(int bookIndex)
        {
            for (int page = 1; page <= PAGES_PER_BOOK; page++)
            {
                if (!_user.IsPageShare(bookIndex * 10 + page))
                {
                    return true;
                }
            }
            return false;
        }

        private PuzzleBook FindBook(int bookIndex)
        {
            foreach (PuzzleBook book in books)
            {
                if (book != null && book.bookIndex == bookIndex)
                {
                    return book;
                }
            }
            return null;
        }

        private static IThemeLevel FindTheme(int bookIndex)
        {
            ModelInstance models = ModelInstance.Instance;
            if (models == null || models.themeLevelList == null)
            {
                return null;
            }
            return models.themeLevelList.getThemeByID(bookIndex);
        }
    }
}
