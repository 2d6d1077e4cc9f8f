using UnityEngine;
using Pitaya.Services;
using SWorker;

namespace TorreDor
{
    public class ShareMediator : ManagedMediator<IShareView>
    {
        [Inject]
        public IUser user { set; get; }

        [Inject]
        public ICommonConfirm commonConfirmContext { set; get; }

        [Inject]
        public IPitayaService pitaya { set; get; }

        [Inject]
        public ISettings settings { set; get; }

        protected override void WireUp()
        {
			view.onCancel += OnCancel;
            view.onFaceBook += OnFaceBook;
            view.onLine += OnLine;
            view.onTwitter += OnTwitter;
            base.WireUp();
        }

        protected override void TearDown()
        {
			view.onCancel -= OnCancel;
            view.onFaceBook -= OnFaceBook;
            view.onLine -= OnLine;
            view.onTwitter -= OnTwitter;
            base.TearDown();
        }

        public override void RefreshView()
        {
            audioService.Play(AudioId.MenuAppearance);
        }

        void OnCancel()
        {
            audioService.Play(AudioId.NeutralButton);
            managedViewEvent.Dispatch("!Cancel");
        }

        void OnFaceBook()
        {
            Invite(SocialType.Facebook);
        }

        void OnLine()
        {
            Invite(SocialType.Line);
        }

        void OnTwitter()
        {
            Invite(SocialType.Twitter);
        }

        /// <summary>
        /// Fetches the player's invite code for the network, posts the invite (the code and the
        /// invite link of the player's language) there, and tells the server of the share once
        /// it is posted.
        /// </summary>
        void Invite(SocialType socialType)
        {
            audioService.Play(AudioId.NeutralButton);
            pitaya.getInviteCode(socialType, json =>
            {
                if (string.IsNullOrEmpty(pitaya.invite_id))
                {
                    return;
                }
                bool isJp = (LocalFontContainer.Instance == null ? "" : LocalFontContainer.Instance.language) == "jp";
                string message = localizationService.GetText("code_myID") + pitaya.invite_id + " " + (isJp ? settings.inviteUrlJP : settings.inviteUrlEN);
                if (socialType == SocialType.Facebook)
                {
                    SocialWorker.PostFacebook(message, "", result => OnPosted(socialType, result == SocialWorkerResult.Success));
                }
                else if (socialType == SocialType.Line)
                {
                    SocialWorker.PostLine(message, "", result => OnPosted(socialType, result == SocialWorkerResult.Success));
                }
                else
                {
                    TwitterKit.Unity.Twitter.LogIn(session => TwitterKit.Unity.Twitter.Compose(session, "", message, new string[] { "" },
                        id => OnPosted(socialType, true), error => OnPosted(socialType, false), () => { }), error => { });
                }
            });
        }

        void OnPosted(SocialType socialType, bool posted)
        {
            if (posted)
            {
                pitaya.inviteShare(socialType);
            }
        }
    }
}
