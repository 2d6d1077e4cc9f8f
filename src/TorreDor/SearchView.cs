/*
 * The friend search screen: the player's own invite code, an input for a friend's code, the
 * friend found for it with an add button, and the share buttons. Search and add pass the typed
 * code on; RefreshFriends shows the found friend (isInviteOK: added).
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class SearchView : WireableView, ISearchView
    {
        public event Action onCancel;
        public event Action<string> onSearch;
        public event Action<string> onAddFriend;
        public event Action onFaceBook;
        public event Action onInviteOther;
        public event Action onLine;
        public event Action onTwitter;
        public event Action onMessage;

        public UIInput codeInput;
        public UILabel defaultLabel;
        public UILabel inviteCodeLabel;
        public GameObject friendGroup;
        public UILabel friendNameLabel;
        public UILabel friendLevelLabel;
        public GameObject addButton;
        public GameObject addedMark;

        public string invite_code { get; set; }

        /// <summary>
        /// Reads and writes the placeholder label directly; nothing is stored in the view.
        /// </summary>
        public string search_default_txt
        {
            get { return defaultLabel.text; }
            set { defaultLabel.text = value; }
        }

        public FriendData data { get; set; }

        /// <summary>
        /// A null friend hides the whole friend row and stops there. Otherwise isInviteOK picks
        /// exactly one of the add button and the added mark: false, after a search, shows the
        /// button; true, after an add, shows the mark.
        /// </summary>
        public void RefreshFriends(FriendData friend, IImageCachingService imageCache, IUser user, bool isInviteOK = false)
        {
            NGUITools.SetActive(friendGroup, friend != null);
            if (friend == null)
            {
                return;
            }
            friendNameLabel.text = friend.name;
            friendLevelLabel.text = friend.level.ToString();
            NGUITools.SetActive(addButton, !isInviteOK);
            NGUITools.SetActive(addedMark, isInviteOK);
        }

        /// <summary>
        /// Resets the input and forgets the found friend, so the add flow cannot reuse a stale
        /// view.data.
        /// </summary>
        public void ClearInput()
        {
            codeInput.value = "";
            data = null;
            NGUITools.SetActive(friendGroup, false);
        }

        public void RefreshInviteCode(string code)
        {
            invite_code = code;
            inviteCodeLabel.text = code;
        }

        /// <summary>
        /// The code is passed as typed, even when empty; the mediator ignores empty codes. When
        /// LockUI returns false the tap is dropped.
        /// </summary>
        public void OnSearch()
        {
            if (LockUI(0.4f) && onSearch != null)
            {
                onSearch(codeInput.value);
            }
        }

        public void OnAddFriend()
        {
            if (LockUI(0.4f) && onAddFriend != null)
            {
                onAddFriend(codeInput.value);
            }
        }

        /// <summary>
        /// The close goes through LockUI first and is then raised 0.2 seconds later through
        /// DelayInvoke.
        /// </summary>
        public void OnCancel()
        {
            if (!LockUI(0.4f))
            {
                return;
            }
            StartCoroutine(DelayInvoke(onCancel, 0.2f));
        }

        /// <summary>
        /// Escape skips LockUI but keeps the same 0.2-second delay as the cancel button.
        /// </summary>
        public void OnEsc()
        {
            StartCoroutine(DelayInvoke(onCancel, 0.2f));
        }

        public void OnFaceBook()
        {
            Raise(onFaceBook);
        }

        public void OnInviteOther()
        {
            Raise(onInviteOther);
        }

        public void OnLine()
        {
            Raise(onLine);
        }

        public void OnTwitter()
        {
            Raise(onTwitter);
        }

        public void OnMessage()
        {
            Raise(onMessage);
        }

        /// <summary>
        /// Shared by the five share buttons: each tap must pass LockUI(0.4f) first, and an event
        /// with no listener is simply not raised.
        /// </summary>
        private void Raise(Action action)
        {
            if (LockUI(0.4f) && action != null)
            {
                action();
            }
        }
    }
}
