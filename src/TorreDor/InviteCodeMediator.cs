/*
 * Handles the invite-code entry screen. A code typed in the view is sent to the server, and the
 * status in the reply picks which tip popup appears through the shared confirm context. On success
 * it also grants the same two local mails and Invited flag as invite links on the intro screen,
 * saves the user and asks for invite data to refresh. Confirming that success tip closes this
 * screen.
 */
using Pitaya.Services;
using calmefen.Base;
using System;
using UnityEngine;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class InviteCodeMediator : ManagedMediator<IInviteCodeView>
    {
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public IPitayaService pitaya { get; set; }

        [Inject]
        public ICommonConfirm commonConfirmContext { get; set; }

        [Inject]
        public ILocalizationService localizationService { get; set; }

        [Inject]
        public IAudioService audioService { get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }

        [Inject]
        public UpdateInviteFriendDataSignal updateInviteData { get; set; }

        protected override void WireUp()
        {
            view.onCancel += OnCancel;
            view.onInviteCode += OnInviteCode;
        }

        protected override void TearDown()
        {
            view.onCancel -= OnCancel;
            view.onInviteCode -= OnInviteCode;
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            view.OnEsc();
        }

        public override void RefreshView()
        {
            view.Refresh();
            audioService.Play(AudioId.MenuAppearance, true);
        }

        void OnInviteCode(string inviteCode)
        {
            // Null or empty input sends no request and shows no tip.
            if (!string.IsNullOrEmpty(inviteCode))
            {
                pitaya.addFriendByCode(inviteCode, InviteCodeCallback);
            }
            
        }

        public void InviteCodeCallback(string json)
        {
            try
            {
                // A missing status reads as 0 and gets the wrong-code tip, as does every code
                // other than 200, 205, 408 and 409; malformed JSON is only logged and shows
                // nothing.
                int status = Alsanor.Foundation.Json.JSON.Deserialize(json).GetInt("status", 0);
                if (status == 200 || status == 205)
                {
                    ShowTip("invite_tips_invite_success", true);
                    user.AddLocalMail("fb_friend_point", -1);
                    user.AddLocalMail("be_invite_success", -1);
                    user.SetFlag(UserFlag.Invited);
                    saveUser.Dispatch(true);
                    updateInviteData.Dispatch();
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
            catch (System.Exception e)
            {
                Log.Warning("Failed to load invite  data: " + json, e.Message);
            }
        }

        /// <summary>
        /// With close_self, confirming the tip dispatches "!Cancel" after a 0.6f delay; otherwise
        /// an empty callback replaces any callback an earlier popup left on the shared context.
        /// </summary>
        void ShowTip(string msg, bool close_self = false)
        {
            commonConfirmContext.descLabel = localizationService.GetText(msg);
            commonConfirmContext.num = 0;
            commonConfirmContext.state = CommonConfirmState.MSG;
            if (close_self)
            {
                commonConfirmContext.callback = () =>
                {
                    Loom.QueueOnMainThread(OnCancel, 0.6f);
                };
            }
            else
            {
                commonConfirmContext.callback = () =>
                {
                };
            }
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        void OnCancel()
        {
            managedViewEvent.Dispatch("!Cancel");
        }
    }
}
