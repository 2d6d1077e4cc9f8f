/*
 * Friend search screen with events for searching, adding a friend by string, several invite
 * channels and cancelling. It holds a settable invite code, default search text and one
 * FriendData. RefreshFriends shows a single friend with an isInviteOK flag that defaults to false.
 */
using System;
using Alsanor.Foundation;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface ISearchView : IWireableView, IMediatableView
    {
        event Action onCancel;
        event Action<string> onSearch;
        event Action<string> onAddFriend;
        event Action onFaceBook;
        event Action onInviteOther;
        event Action onLine;
        event Action onTwitter;
        event Action onMessage;

        string invite_code { get; set; }
        string search_default_txt { get; set; }
        void RefreshFriends(FriendData friend, IImageCachingService imageCache, IUser user, bool isInviteOK = false);
        void ClearInput();
        /// <summary>
        /// Takes the code as a string.
        /// </summary>
        void RefreshInviteCode(string code);

        FriendData data { get; set; }

        void OnEsc();
    }
}
