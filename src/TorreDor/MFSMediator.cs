/*
 * Drives the friend-selection screen. On refresh it hides the world-map avatars, sets the
 * localized title and button text from mfs.type, and then queues loading user.allFriends into the
 * view. WireUp hooks the view's onSend and onClose events to OnSend and OnClose, and TearDown
 * unhooks them. OnSend gives official accounts local mails and gathers every other selected uid
 * into one comma-joined ask_heart mail. It then closes the screen and saves the user.
 */
using System;
using System.Collections.Generic;
using Pitaya.Services;

namespace TorreDor
{
    public class MFSMediator : ManagedMediator<IMFSView>
    {
        /// <summary>
        /// GetButtonType picks one of these words, which completes the ui_mfs_button_ localization
        /// key.
        /// </summary>
        const string TYPE_ASK = "ask";
        const string TYPE_SEND = "send";
        const string TYPE_INVITE = "invite";

        private bool isFriendDataUpdated = false;

        [Inject]
        public IMFS mfs { get; set; }

        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IImageCachingService imageCachingService { get; set; }
        
        [Inject]
        public ICommonConfirm commonConfirmContext { get; set; }
        
        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }
        
	    [Inject] public IPitayaService pitaya { get; set; }
        
		[Inject]
		public WorldMapHideAvatarSignal worldMapHideAvatarSignal { get; set; }

		[Inject]
		public WorldMapHideFriendAvatarSignal worldMapHideFriendAvatarSignal { get; set; }

        protected override void WireUp()
        {
            view.onSend += OnSend;
            view.onClose += OnClose;
        }

        protected override void TearDown()
        {
            view.onSend -= OnSend;
            view.onClose -= OnClose;
        }

        public override void RefreshView()
        {
			// These signals are dispatched with false here, and OnClose dispatches true on both to
			// show the avatars again.
			worldMapHideAvatarSignal.Dispatch (false);
			worldMapHideFriendAvatarSignal.Dispatch (false);
            view.titleText = localizationService.GetText("ui_mfs_title_" + mfs.type);
            view.askText = localizationService.GetText("ui_mfs_button_" + GetButtonType(mfs.type));
            view.selectAllText = localizationService.GetText("button_selectall");
            view.Refresh();

            OnFriendDataUpdated();
        }

        void OnFriendDataUpdated()
        {
            isFriendDataUpdated = true;
            // The item list is filled later through Loom rather than inline, so UpdateItemList
            // checks again that the view is still visible when it runs.
            Loom.QueueOnMainThread(() =>
            {
                    UpdateItemList();
            }, 0.6f);
        }


        /// <summary>
        /// Matches by substring, checking send before invite. For example, 'friend_send' gives
        /// send, 'invite_list' gives invite, a type containing both gives send, and anything else
        /// gives ask. The type must not be null, since Contains is called on it.
        /// </summary>
        string GetButtonType(string type)
        {
            string buttonType = TYPE_ASK;
            if (type.Contains(TYPE_SEND))
            {
                buttonType = TYPE_SEND;
            }
            else if (type.Contains(TYPE_INVITE))
            {
                buttonType = TYPE_INVITE;
            }
            return buttonType;
        }

        void UpdateItemList()
        {

            if (_viewState == UIFlow.ViewState.Visible)
            {
                // The whole friend list goes to the view unfiltered, together with the user's
                // friend_request_cd and the heart interval setting.
                List< FriendData> friendDataFiltered = user.allFriends;
                view.SetFriends(friendDataFiltered, user.friend_request_cd, settings.friend_request_heart_interval);
            }
        }

        void OnSend(List<string> selectedFriends)
		{
            string mailReceiverUidStr = "";
            var sendNum = 0;
            foreach (var uid in selectedFriends)
            {
                // The two fixed official accounts get a local mail and are left out of the server
                // request.
                if(uid == user.officalAcount1)
                {
                    user.AddLocalMail(settings.officalAccout1_localMail, -1);
                    continue;
                }
                else if(uid == user.officalAcount2)
                {
                    user.AddLocalMail(settings.officalAccout2_localMail, -1);
                    continue;
                }
                else
                {
					// Accounts found in officialAccouts get the local mail at the same index in
					// officialAccouts_localMails, and they are still added to the request, so the
					// two lists must stay index-aligned.
					if (user.officialAccouts.Contains(uid))
					{
                        int i = user.officialAccouts.IndexOf(uid);
                        user.AddLocalMail(settings.officialAccouts_localMails[i], -1);
					}

                    // Builds the comma-joined uid list, so selecting 'a' and then 'b' gives 'a,b'.
                    if(sendNum == 0)
                    {
                        mailReceiverUidStr = uid;
                    }
                    else
                    {
                        mailReceiverUidStr = mailReceiverUidStr + "," + uid; 
                    }
                    sendNum ++;
                }
            }  
            // No server mail is sent when the selection is empty or holds only the two fixed
            // official accounts, but the screen still closes and the user is still saved.
            if (sendNum > 0)
                pitaya.sendMail("ask_heart", mailReceiverUidStr, 1, null);
            OnClose();
            UnityLogHandler.Log("OnSend = " + mailReceiverUidStr);  
            saveUser.Dispatch(true);
        }

		
        void OnClose()
        {
            worldMapHideAvatarSignal.Dispatch(true);
            worldMapHideFriendAvatarSignal.Dispatch(true);
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch(_screenId + "!Close");
        }
    }
}
