/*
 * Drives the intro screen. View button events and sign-in signals are wired in WireUp and removed
 * in TearDown, and RefreshView runs the entry checks before anything else. Each refresh first
 * shows a popup if stored user data is flagged as broken. Then, once per mediator, it compares the
 * app version with the server minimum and blocks the refresh behind a quit-and-update popup when
 * the build is older. After that it shows sign-in state and link-activity availability on the view
 * and, after a delay, asks the Facebook SDK for an app link and a deferred deep link; an invite
 * code found in either is sent to the server, and the reply becomes local mail. Every popup is
 * shown by filling the shared confirm context and then dispatching "!ShowCommonView".
 */
using Pitaya.Services;
using calmefen.Base;
using System;
using System.Collections.Specialized;
using static TorreDor.TrackForceUpdate;
using UnityEngine;
using Alsanor.Foundation.Json;
using TorreDor;
using Facebook.Unity;

namespace TorreDor
{
    public class IntroMediator : ManagedMediator<IIntroView>
    {
        /// <summary>
        /// Set on the first CheckVision call, so the version check and its popup run at most once
        /// for the life of this mediator; later refreshes pass straight through.
        /// </summary>
        bool isChecked = false;
        [Inject]
        public IUser user { get; set; }

        [Inject]
        public ILevelList levelList { get; set; }

        [Inject]
        public CurrentLevelIndexChangedSignal currentLevelIndexChanged { get; set; }

        [Inject]
        public TrackFunnelSignal trackFunnel { get; set; }

        [Inject]
        public ISocial social { get; set; }

        [Inject]
        public ISettings settings { get; set; }

        [Inject]
        public IPitayaService pitaya { get; set; }

        [Inject]
        public ShowMessageSignal showMessage { get; set; }

        [Inject]
        public ICommonConfirm commonConfirmContext { get; set; }

        [Inject]
        public SaveUserSignal saveUser { get; set; }

        [Inject]
        public PlayStorySignal playStorySignal { get; set; }

        [Inject]
        public StartAppSignal startAppSignal { get; set; }

        [Inject]
        public IPitayaService pitayaService { get; set; }

        [Inject]
        public ShowWaitNetworkSignal showWaitSignal { get; set; }

        [Inject]
        public SocialIDFirstLogin socialIDFirstLogin { get; set; }

        [Inject]
        public SocialIDLoginStatusChangedSignal socialIDLoginStatusChanged { get; set; }

        [Inject]
        public ActivityRefreshSignal activiyRefreshSignal { get; set; }

        [Inject]
        public TrackForceUpdateSignal trackForceUpdateSignal { get; set; }

        [Inject]
        public IActivityConfig activityConfig { get; set; }

        /// <summary>
        /// The quit confirmation is offered only while the screen stack equals "Home"; on any other
        /// value back does nothing here.
        /// </summary>
        protected override void OnEsc()
        {
            if (uiFlow.screenStack.Equals("Home"))
            {
                commonConfirmContext.btnLabel = this.localizationService.GetText("code_yes");
                commonConfirmContext.cancleBtnLabel = this.localizationService.GetText("code_no");
                commonConfirmContext.descLabel = this.localizationService.GetText("quit_game_confirm");
                commonConfirmContext.titleLabel = "";
                commonConfirmContext.callback = () =>
                {
                    Application.Quit();
                };
                commonConfirmContext.state = 0;
                managedViewEvent.Dispatch("!ShowCommonView");
            }
        }

        /// <summary>
        /// Every handler added here has a matching removal in TearDown; adding one without the
        /// other leaves this mediator subscribed after teardown.
        /// </summary>
        protected override void WireUp()
        {
            view.onPlayerBtnMusic += OnPlayBtnMusic;
            view.onStart += OnStart;
            view.onFirstStart += OnFirestStart;
            view.onLoginGPGC += OnLoginGPGC;
            view.onApplicationQuit += OnApplicationQuit;
            view.onAppLink += OnAppLink;
            socialIDFirstLogin.AddListener(OnSocialIDFirstLogin);
            socialIDLoginStatusChanged.AddListener(OnSocialIDLoginStatusChanged);
            activiyRefreshSignal.AddListener(OnActivityRefresh);
        }

        protected override void TearDown()
        {
            view.onPlayerBtnMusic -= OnPlayBtnMusic;
            view.onStart -= OnStart;
            view.onFirstStart -= OnFirestStart;
            view.onLoginGPGC -= OnLoginGPGC;
            view.onApplicationQuit -= OnApplicationQuit;
            view.onAppLink -= OnAppLink;
            socialIDFirstLogin.RemoveListener(OnSocialIDFirstLogin);
            socialIDLoginStatusChanged.RemoveListener(OnSocialIDLoginStatusChanged);
            activiyRefreshSignal.RemoveListener(OnActivityRefresh);
        }

        /// <summary>
        /// Runs on every activity refresh signal, so the link entry follows config changes while
        /// the screen is open, not only on RefreshView.
        /// </summary>
        public void OnActivityRefresh()
        {
            view.showAppLink = activityConfig.appLinkActivity;
        }

        public void OnApplicationQuit()
        {
            escSignal.Dispatch();
        }

        public void OnAppLink()
        {
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch(this._screenId + "!ShowAppLink");
        }

        public override void RefreshView()
        {
            // The data-error popup does not stop the refresh; only the version check below can
            // return early.
            CheckDataError();
            // CheckVision returns false only on its first call and only for an outdated build; the
            // view then stays unrefreshed and no link lookup is queued.
            if (!CheckVision())
            {
                return;
            }           

            if (!pitaya.IsLoggedIn())
            {
                view.isGPGCLogin = false;
            }
            else
            {
                view.isGPGCLogin = true;
            }

            view.showAppLink = activityConfig.appLinkActivity;
            view.Refresh();

            // Both Facebook lookups are queued with a 1f delay; either callback can lead to an
            // invite request through AddFriend.
            Loom.QueueOnMainThread(() =>
            {
                FB.GetAppLink(AppLinkCallback);

                FB.Mobile.FetchDeferredAppLinkData(DeepLinkCallback);
            }, 1f);
        }

        /// <summary>
        /// Prefers TargetUrl and falls back to Url only when TargetUrl is null or empty, so this
        /// result sends at most one invite request.
        /// </summary>
        private void AppLinkCallback(IAppLinkResult result)
        {
            Debug.Log(" AppLink --------------- TargetUrl " + result.TargetUrl);
            Debug.Log(" AppLink ---------------  Url " + result.Url);
            if (!string.IsNullOrEmpty(result.TargetUrl))
            {
                AddFriend(result.TargetUrl);
            }
            else if (!string.IsNullOrEmpty(result.Url))
            {
                AddFriend(result.Url);
            }
        }

        /// <summary>
        /// Unlike AppLinkCallback, both fields are checked independently, Url first, so when both
        /// are set AddFriend runs once for each.
        /// </summary>
        private void DeepLinkCallback(IAppLinkResult result)
        {
            Debug.Log(" deferred  Deep Link TargetUrl dddddddddddd " + result.TargetUrl);
            Debug.Log("  deferred  Deep Link Url dddddddddddd " + result.Url);

            if (!string.IsNullOrEmpty(result.Url))
            {
                AddFriend(result.Url);
            }

            if (!string.IsNullOrEmpty(result.TargetUrl))
            {
                AddFriend(result.TargetUrl);
            }
        }

        /// <summary>
        /// Splits on '&amp;', and at the first '=' of each pair, into a case-insensitive
        /// collection, after removing every '?' anywhere in the input. Example:
        /// "?a=1&amp;b&amp;c=x=y" gives a="1", b=null because it has no '=', and c="x=y" because
        /// only the first '=' splits. Setting through the indexer replaces, so for a repeated name
        /// the last value wins.
        /// </summary>
        public static NameValueCollection GetQueryString(string queryString)
        {
            queryString = queryString.Replace("?", "");
            var nvc = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(queryString))
            {
                int count = queryString.Length;
                // The inner while moves i to the '&' that ends this pair, or to the end; the for's
                // i++ then steps past that '&' to the next pair.
                for (int i = 0; i < count; i++)
                {
                    int startIndex = i;
                    int equalsIndex = -1;
                    while (i < count)
                    {
                        char ch = queryString[i];
                        if (ch == '=')
                        {
                            if (equalsIndex < 0)
                            {
                                equalsIndex = i;
                            }
                        }
                        else if (ch == '&')
                        {
                            break;
                        }
                        i++;
                    }
                    string name = null;
                    string value = null;
                    if (equalsIndex >= 0)
                    {
                        name = queryString.Substring(startIndex, equalsIndex - startIndex);
                        // The length (i - equalsIndex) - 1 covers the characters between '=' and the
                        // ending '&' or end; for "a=1&b", with '=' at 1 and '&' at 3, it takes one
                        // character, "1".
                        value = queryString.Substring(equalsIndex + 1, (i - equalsIndex) - 1);
                    }
                    else
                    {
                        name = queryString.Substring(startIndex, i - startIndex);
                    }
                    nvc[name] = value;
                    if ((i == (count - 1)) && (queryString[i] == '&'))
                    {
                        nvc[string.Empty] = string.Empty;
                    }
                }
            }
            return nvc;
        }

        /// <summary>
        /// The "icode" substring test is only a quick filter; the exact parameter, matched
        /// case-insensitively, must hold a non-empty value before a request goes out. Example: a
        /// query of "?icode=AB12&amp;x=1" sends "AB12" to addFriendByCode.
        /// </summary>
        private void AddFriend(string url)
        {
            var uri = new Uri(url);
            if (uri.Query.IndexOf("icode") != -1)
            {
                var nvc = GetQueryString(uri.Query);
                var code = nvc["icode"];
                if (!string.IsNullOrEmpty(code))
                {
                    pitaya.addFriendByCode(code, AddFriendCallback);
                }
            }
        }

        private void OnSocialIDLoginStatusChanged(bool isLogin)
        {
            view.isGPGCLogin = isLogin;
        }

        /// <summary>
        /// After a first sign-in, the login state shows at once and the view's StartGame runs after
        /// a 0.5f delay, without waiting for a tap.
        /// </summary>
        private void OnSocialIDFirstLogin()
        {
            view.isGPGCLogin = true;
            Loom.QueueOnMainThread(() =>
            {
                view.StartGame();
            }, 0.5f);
        }

        /// <summary>
        /// Does nothing when already logged in. Otherwise it asks for confirmation first, and only
        /// on confirm it shows the waiting indicator and calls GooglePlaySignin(false), both after
        /// a 0.4f delay.
        /// </summary>
        private void OnLoginGPGC()
        {
            if (!pitaya.IsLoggedIn())
            {
                commonConfirmContext.btnLabel = localizationService.GetText("code_ok");
                commonConfirmContext.titleLabel = localizationService.GetText("gpgc_login_title");
                commonConfirmContext.cancleBtnLabel = localizationService.GetText("ui_level_lock_fp_confirm_button_back");
                commonConfirmContext.descLabel = localizationService.GetText("googleplay_popup_desc_google");
                commonConfirmContext.callback = delegate () {
                    Loom.QueueOnMainThread(() =>
                    {
                        showWaitSignal.Dispatch();
                        pitaya.GooglePlaySignin(false);
                    }, 0.4f);
                };
                commonConfirmContext.state = 14;
                managedViewEvent.Dispatch("!ShowCommonView");
            }
        }

        void OnPlayBtnMusic()
        {
            audioService.Play(AudioId.NeutralButton, true);
        }

        void OnStart()
        {
            audioService.Play(AudioId.NeutralButton, true);
            //Sound: Play/ClubCat made a sound/18. Launch cat from the ship
            audioService.Play(AudioId.IntroScreenLaunchCat, true);
            OnAnimationFinished();
        }

        void OnAnimationFinished()
        {
            user.isFirstVisit = false;
            saveUser.Dispatch(true);
            startAppSignal.Dispatch();
            trackFunnel.Dispatch(5, TrackingFunnelId.tap_start_button.ToString());

            // A player with "1" in storyPlayedData or any level progress goes to the world map.
            // Only a player with neither sees the opening story, and the music is crossfaded from
            // the world-map stream to the story stream.
            if (user.storyPlayedData.Contains("1") || user.maxLevelIndex > 0)
            {
                managedViewEvent.Dispatch("!ShowWorldMap");
            }
            else
            {
                audioService.Crossfade(MusicStreamId.WorldMap, MusicStreamId.Story, false);
                managedViewEvent.Dispatch("!ShowOpenStory");
            }
        }

        void OnFirestStart()
        {
        }

        /// <summary>
        /// Reads "status" with 0 as the default, so a reply without it falls through every branch
        /// and changes nothing. Statuses 200 and 205 add two local mails and set the Invited flag,
        /// 206 only sets the flag, and every other code is ignored. A save follows each change.
        /// Parse failures are logged with the raw reply and never thrown.
        /// </summary>
        public void AddFriendCallback(string json)
        {
            try
            {
                int status = Alsanor.Foundation.Json.JSON.Deserialize(json).GetInt("status", 0);
                if (status == 404 || status == 405 || status == 406 || status == 407)
                {
                    //邀请码错误－友邻没有得到钻石
                }
                else if (status == 200 || status == 205)
                {
                    user.AddLocalMail("fb_friend_point", -1);
                    user.AddLocalMail("be_invite_success", -1);
                    user.SetFlag(UserFlag.Invited);
                    saveUser.Dispatch(true);
                }
                else if (status == 206)
                {
                    //一个人只能被邀请以此
                    user.SetFlag(UserFlag.Invited);
                    saveUser.Dispatch(true);
                }
            }
            catch (System.Exception e)
            {
                Log.Warning("Failed to load invite  data: " + json, e.Message);
            }
        }

        void ClearInput()
        {
        }

        void InviteOKCallback()
        {
            OnAnimationFinished();
        }

        /// <summary>
        /// On the first call only, returns false with a popup when IsNeedUpdate reports an older
        /// build; confirming opens settings.updateURL when it is set and then quits after 0.2f. The
        /// tracking send is wrapped so that a failure there cannot stop the false return.
        /// </summary>
        bool CheckVision()
        {
            if (isChecked)
            {
                return true;
            }
            isChecked = true;
            if (!IsNeedUpdate())
            {
                return true;
            }
            commonConfirmContext.descLabel = localizationService.GetText("common_tips_out_of_date");
            commonConfirmContext.state = 6;
            commonConfirmContext.callback = () =>
            {
                //have update，jump to url
                if (!string.IsNullOrEmpty(settings.updateURL))
                {
                    Application.OpenURL(settings.updateURL);
                }
                Loom.QueueOnMainThread(Application.Quit, 0.2f);
            };
            managedViewEvent.Dispatch("!ShowCommonView");
            try
            {
                TrackForceUpdateData data = new TrackForceUpdateData()
                {
                    channel_id = BuildEnvironmentConfig.current.channel,
                    version = BuildEnvironmentConfig.current.appVersion,
                    mini_version = settings.minVersion
                };
                trackForceUpdateSignal.Dispatch(data);
            }
            catch (System.Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// When PitayaUtils.DataError is set, shows a popup whose only action quits; it returns
        /// nothing, so RefreshView carries on behind the popup.
        /// </summary>
        void CheckDataError()
        {
            if (!PitayaUtils.DataError)
            {
                return;
            }
            commonConfirmContext.descLabel = localizationService.GetText("popup_userdata_crash_desc");
            commonConfirmContext.state = 6;
            commonConfirmContext.callback = () =>
            {
                Loom.QueueOnMainThread(Application.Quit, 0.2f);
            };
            managedViewEvent.Dispatch("!ShowCommonView");
            return;
        }

        /// <summary>
        /// Compares dotted versions numerically from the left and stops at the first differing
        /// segment. Example: app "1.2.3" against minimum "1.3.0" gives 1-1=0, so it continues, then
        /// 2-3=-1, so it returns true. Equal versions, differing segment counts ("1.2" against
        /// "1.2.0"), a null minimum and any segment that fails int.Parse all return false.
        /// </summary>
        bool IsNeedUpdate()
        {
            try
            {
                if (settings.minVersion == null)
                {
                    return false;
                }
                string[] sArray = BuildEnvironmentConfig.current.appVersion.Split('.');
                string[] minArray = settings.minVersion.Split('.');
                if (sArray.Length != minArray.Length)
                {
                    return false;
                }
                int delta = 0;
                for (int i = 0; i < sArray.Length; i++)
                {
                    delta = int.Parse(sArray[i]) - int.Parse(minArray[i]);
                    if (delta < 0)
                    {
                        return true;
                    }
                    if (delta > 0)
                    {
                        return false;
                    }
                    //none update, continue next compare
                }
                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
