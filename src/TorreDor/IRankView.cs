/*
 * Friend ranking screen with page navigation, invite, search, code input and login actions, plus
 * heart exchange and deletion events for each row. Rows arrive as IRankItemView for hearts but as
 * the concrete RankItemView for deletion. RefreshFriends takes an image cache, the user, a login
 * state value and a string-to-string send_cd map. friends can be read and replaced as a List of
 * FriendData.
 */
using System;
using UnityEngine;
using Alsanor.Foundation;
using System.Collections.Generic;
using Alsanor.Strange.Mediators;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public interface IRankView : IWireableView , IMediatableView
    {
        event Action onCancel;
        event Action onInvite;
        event Action onNextPage;
        event Action onLastPage;        
        event Action onLoadData;
        event Action onUpdateInviteData;
        event Action onSearch;
        event Action onInputCode;
        event Action<IRankItemView> onSendHeart;
        event Action<IRankItemView> onReceiveHeart;
        event Action<RankItemView> onDeleteFriend;
        event Action onFacebookLogin;
        event Action onBannerSetting;
        
        
        int PageNum { get; set; }
        int PageTotal { get; set; }
        /// <summary>
        /// Shares its name with the interval parameter of IRankItemView.RefreshCD.
        /// </summary>
        int send_interval { get; set; }

        string friendPoint { set; }

        List<FriendData> friends { get; set; }
        void RefreshFriends(IImageCachingService imageCache, IUser user, FacebookState fb_state, Dictionary<string, string> send_cd);

        /// <summary>
        /// Takes the friend id as a string.
        /// </summary>
        void ConfirmDeleteFriend(string fid);

        void RemoveFacebook();

        void ShowInputCodeBt(bool show, bool isInvited);

        /// <summary>
        /// Takes a count, a list of gift ints and the localization service.
        /// </summary>
        void SetInviteProgress(int num, List<int> gift_list, ILocalizationService localizationService);

        void PlayFriendPointAnim(string uid,string num);

        void OnEsc();

        void SetRankBanner(string banner, string userID);
        void NetWorkError();
    }
}
