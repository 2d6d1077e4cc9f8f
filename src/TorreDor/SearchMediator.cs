/*
 * Runs the friend search screen: the view's search and add events become server calls by invite
 * code, and the JSON replies become the shown friend or a localized tip. A search reply with
 * status 200 becomes a FriendData kept in view.data, and the later add request reads that friend's
 * uid from it, so a successful search has to come before an add. Every tip goes through ShowTip,
 * which fills the shared common-confirm context before asking for the common view.
 */
using System;
using Alsanor.Foundation.Json;
using Pitaya.Services;

namespace TorreDor
{
    public class SearchMediator : ManagedMediator<ISearchView>
    {
        [Inject] public IUser user { get; set; }
        [Inject] public IPitayaService pitaya { get; set; }
        [Inject] public IImageCachingService imageCache { get; set; }
        [Inject] public ICommonConfirm commonConfirmContext { get; set; }
        [Inject] public SaveUserSignal saveUser { get; set; }

        protected override void WireUp()
        {
            view.onCancel += OnCancel;
            view.onSearch += OnSearch;
            view.onAddFriend += OnAddFriend;
        }

        protected override void TearDown()
        {
            view.onCancel -= OnCancel;
            view.onSearch -= OnSearch;
            view.onAddFriend -= OnAddFriend;
        }

        /// <summary>
        /// Clearing the input also drops view.data and hides the friend row, so a friend found on
        /// an earlier visit is neither shown nor added again.
        /// </summary>
        protected override void OnShow()
        {
            audioService.Play(AudioId.MenuAppearance, true);
            view.search_default_txt = localizationService.GetText("search_default_txt");
            view.RefreshInviteCode(pitaya.invite_id);
            view.ClearInput();
            base.OnShow();
        }

        /// <summary>
        /// view.OnEsc raises onCancel after a short delay, which lands in OnCancel here and
        /// dispatches the cancel event.
        /// </summary>
        protected override void OnEsc()
        {
            base.OnEsc();
            view.OnEsc();
        }

        void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch(_screenId + "!Cancel");
        }

        void OnSearch(string code)
        {
            // An empty code sends no request.
            if (!string.IsNullOrEmpty(code))
            {
                pitaya.searchByCode(code, SearchCallback);
            }
        }

        void SearchCallback(string json)
        {
            try
            {
                JSONNode result = JSON.Deserialize(json);
                // Any status but 200 (a missing status reads as 0) shows the wrong-code tip and
                // leaves the view as it was.
                if (result.GetInt("status", 0) != 200)
                {
                    ShowTip("invite_tips_wrong_code");
                    return;
                }
                JSONNode content = result.GetNode("content");
                FriendData friend = new FriendData();
                friend.uid = content.GetString("uid");
                friend.fb_id = content.GetString("fb_id");
                friend.name = content.GetString("name");
                // The server level is shifted by one for display: a reply level of 4 shows as 5.
                friend.level = content.GetInt("level") + 1;
                friend.avatar = content.GetInt("avatar");
                // Without a Facebook id the uid takes its place, so fb_id is not left empty for a
                // friend found here.
                if (string.IsNullOrEmpty(friend.fb_id))
                {
                    friend.fb_id = friend.uid;
                }
                view.data = friend;
                view.RefreshFriends(friend, imageCache, user);
            }
            catch (Exception ex)
            {
                // A reply that fails to parse is only logged with its raw text; the screen keeps
                // what it showed.
                Log.Warning("Failed to search friend: " + json + " " + ex.Message);
            }
        }

        void OnAddFriend(string code)
        {
            if (!string.IsNullOrEmpty(code))
            {
                // The typed code only gates the call; the friend added is the one from the last
                // search.
                pitaya.addFriendById(view.data.uid, AddFriendCallback);
            }
        }

        void AddFriendCallback(string json)
        {
            try
            {
                int status = JSON.Deserialize(json).GetInt("status", 0);
                // Statuses 200 and 205 both count as success and switch the row from the add
                // button to the added mark; 408 and 409 have their own tips, and any other status
                // shows the wrong-code tip.
                if (status == 200 || status == 205)
                {
                    view.RefreshFriends(view.data, imageCache, user, true);
                    ShowTip("invite_tips_invite_success");
                }
                else if (status == 408)
                {
                    ShowTip("invite_tips_wrong_self_code");
                }
                else if (status == 409)
                {
                    ShowTip("invite_tips_invited_count_full");
                }
                else
                {
                    ShowTip("invite_tips_wrong_code");
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Failed to add friend: " + json + " " + ex.Message);
            }
        }

        void ShowTip(string msg)
        {
            // The context fields are set before the dispatch so the common view finds this
            // message; num 0, the MSG state and an empty callback make it a plain notice.
            commonConfirmContext.descLabel = localizationService.GetText(msg);
            commonConfirmContext.num = 0;
            commonConfirmContext.state = CommonConfirmState.MSG;
            commonConfirmContext.callback = () => { };
            managedViewEvent.Dispatch("!ShowCommonView");
        }
    }
}
