/*
 * Carries out a share after the player picks a network in the select view. A selection first
 * grants the one-time share reward for the current page. It then posts the text and local picture
 * stored in uiState.snsShareState, logs an AppsFlyer event for Instagram, Line and Twitter, and
 * dispatches "!Cancel" to close the selector without waiting for the post. Results come back
 * through callbacks that forward them to snsShareState.onShareResult. A NotAvailable result
 * instead shows a localized error through the common confirm view after a short delay.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SWorker;

namespace TorreDor
{
    public class SNSSelectSpecificMediator : ManagedMediator<ISNSSelectSpecificView>
    {
        [Inject]
        public IUser user { set; get; }

        [Inject]
        public Pitaya.Services.IPitayaService pitaya { set; get; }

        [Inject]
        public ILocalizationService localizationService { get; set; }

        [Inject]
        public IAudioService audioService { get; set; }

        [Inject]
        public SaveUserSignal saveUser { set; get; }

        [Inject]
        public UpdateInviteFriendDataSignal updateInviteData { set; get; }


        [Inject]
        public ISettings settings { set; get; }

        [Inject]
        public IUIState uiState { set; get; }

        [Inject]
        public UpdateMailSignal updateMail { set; get; }
        
        [Inject]
        public ICommonConfirm commonConfirmContext { set; get; }

        protected override void WireUp()
        {
            view.onCancel += OnCancel;
            view.onSNSSelect += OnSNSSelect;
        }

        protected override void TearDown()
        {
            view.onCancel -= OnCancel;
            view.onSNSSelect -= OnSNSSelect;
        }

        public override void RefreshView()
        {
            view.Refresh();
            audioService.Play(AudioId.MenuAppearance);
        }

        void FacebookCallBack(SocialWorkerResult result)
        {
            // NotAvailable is handled here rather than forwarded. The confirm text is set now, and
            // the view is opened on the main thread after a 0.45 delay.
            if (SocialWorkerResult.NotAvailable == result)
            {
                string errorMsg = localizationService.GetText("sns_not_found_facebook");
                SetMsg(errorMsg);
                Loom.QueueOnMainThread(() =>
                {
                    ShowMsg();
                },0.45f);
            }
            else
            {
                // Any other result, success included, goes to whoever set onShareResult. If no
                // handler is set, the null-conditional call drops it.
                uiState.snsShareState.onShareResult?.Invoke(result);
            }
        }

        void SetMsg(string msg)
        {
            // Reset clears whatever an earlier confirm left behind before the single-button
            // message with an empty title is set up.
            commonConfirmContext.Reset();
            commonConfirmContext.descLabel = msg;
            commonConfirmContext.titleLabel = "";
            commonConfirmContext.state = CommonConfirmState.SingleButton;
        }

        void ShowMsg()
        {
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        void LineCallBack(SocialWorkerResult result)
        {
            if (SocialWorkerResult.NotAvailable == result)
            {
                string errorMsg = localizationService.GetText("sns_not_found_line");
                SetMsg(errorMsg);
                Loom.QueueOnMainThread(() =>
                {
                    ShowMsg();
                }, 0.45f);
            }
            else
            {
                uiState.snsShareState.onShareResult?.Invoke(result);
            }
        }

        /// <summary>
        /// Follows the same error path as the other networks, for a Twitter failure that carries no
        /// result value.
        /// </summary>
        void TwitterCallBackFailed()
        {
            string errorMsg = localizationService.GetText("sns_not_found_twitter");
            SetMsg(errorMsg);
            Loom.QueueOnMainThread(() =>
            {
                ShowMsg();
            }, 0.45f);
        }

        void TwitterCallBackSuccess()
        {

        }

        void InstagramCallBack(SocialWorkerResult result)
        {
            if (SocialWorkerResult.NotAvailable == result)
            {
                string errorMsg = localizationService.GetText("sns_not_found_instagram");
                SetMsg(errorMsg);
                Loom.QueueOnMainThread(() =>
                {
                    ShowMsg();
                }, 0.45f);
            }
            else
            {
                uiState.snsShareState.onShareResult?.Invoke(result);
            }
        }

        void OnSNSSelect(string select)
        {
            // An empty selection returns before any reward, post or closing dispatch happens.
            if (string.IsNullOrEmpty(select))
            {
                return;
            }
            
            // The reward is granted before posting, so it does not depend on whether the share
            // succeeds.
            AddShareReward();
            string message = uiState.snsShareState.sharedesc;
            string path = uiState.snsShareState.localSharePicPath;
        
            if (select == SNSSelectSpecificView.SHARE_FACEBOOK)
            {
                SocialWorker.PostFacebook(message, path, FacebookCallBack);
            }
            else if (select == SNSSelectSpecificView.SHARE_INSTGRAM)
            {
                // Instagram receives only the picture path; the share text is not passed.
                SocialWorker.PostInstagram(path, InstagramCallBack);
                // The analytics call is wrapped, so an AppsFlyer exception is only logged and the
                // selector still closes.
                try
                {
                    Dictionary<string, string> eventValues = new Dictionary<string, string>();
                    AppsFlyerSDK.AppsFlyer.trackRichEvent("af_share_by_instagram", eventValues);
                }
                catch (Exception)
                {
                    Debug.LogError("AppsFlyer:trackRichEvent Error");
                }
            }
            else if (select == SNSSelectSpecificView.SHARE_LINE)
            {
                SocialWorker.PostLine(message, path, LineCallBack);
                try
                {
                    Dictionary<string, string> eventValues = new Dictionary<string, string>();
                    AppsFlyerSDK.AppsFlyer.trackRichEvent("af_share_by_line", eventValues);
                }
                catch (Exception)
                {
                    Debug.LogError("AppsFlyer:trackRichEvent Error");
                }

            }
            else if (select == SNSSelectSpecificView.SHARE_TWITTER)
            {
                var session = TwitterKit.Unity.Twitter.Session;
                // Without a Twitter session, the player logs in first and the compose sheet opens
                // from the login success callback. A failed login does nothing.
                if (session == null)
                {
                    TwitterKit.Unity.Twitter.LogIn(
                        obj =>
                        {
                            TwitterKit.Unity.Twitter.Compose(
                               obj,
                               "file://" + path,
                               message,
                               new string[] { "" },
                               TwitterShareSuccess, TwitterShareError, TwitterShareCancel);

                        }, obj =>
                        {
                        });
                }
                else
                {
                    TwitterKit.Unity.Twitter.Compose(session,
                              "file://" + path,
                              message,
                              new string[] { "" },
                              TwitterShareSuccess, TwitterShareError, TwitterShareCancel);
                }
                try
                {
                    Dictionary<string, string> eventValues = new Dictionary<string, string>();
                    AppsFlyerSDK.AppsFlyer.trackRichEvent("af_share_by_twitter", eventValues);
                }
                catch (Exception)
                {
                    Debug.LogError("AppsFlyer:trackRichEvent Error");
                }
            }

            // Runs for every non-empty selection, including unrecognized ones, and closes the
            // selector while any post is still in progress.
            managedViewEvent.Dispatch("!Cancel");
        }

        private void TwitterShareSuccess(string obj)
        {
            // Twitter outcomes are mapped to Success or Error and forwarded through Loom on the
            // main thread after a 0.1 delay.
            Loom.QueueOnMainThread(() =>
            {
                uiState.snsShareState.onShareResult?.Invoke(SocialWorkerResult.Success);
            },0.1f);
        }

        private void TwitterShareError(TwitterKit.Unity.ApiError obj)
        {
            Loom.QueueOnMainThread(() =>
            {
                uiState.snsShareState.onShareResult?.Invoke(SocialWorkerResult.Error);
            },0.1f);
        }

        /// <summary>
        /// A cancelled tweet reports no result.
        /// </summary>
        private void TwitterShareCancel()
        {
        }

        void AddShareReward()
        {
            // Each page is rewarded only once. For pageId 3, the code marks page 3 as shared, adds
            // the local mail "puzzle_share_3", saves the user and refreshes mail; later shares of
            // page 3 skip all of this.
            int pageId = uiState.snsShareState.pageId;
            if (!user.IsPageShare(pageId))
            {
                user.SetPageShare(pageId);
                user.AddLocalMail("puzzle_share_" + pageId);
                saveUser.Dispatch(true);
                updateMail.Dispatch();
            }
        }

        void OnCancel()
        {
            managedViewEvent.Dispatch("!Cancel");
        }
    }
}
