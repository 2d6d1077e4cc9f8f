/*
 * Drives the settings screen. It turns view events into changes to the user model, audio
 * preferences, social sign-in and opened web pages, and it pushes model state back into the view.
 * WireUp attaches the view, signal and service handlers and TearDown detaches them. RefreshView
 * fills the whole view at once, and smaller handlers update single parts when login state, profile
 * images or the invite code change. Every confirmation uses the shared commonConfirmContext: a
 * handler sets its fields and then dispatches "!ShowCommonView", and any field a handler does not
 * set keeps the value from earlier use. A language switch or a successful social login ends by
 * clamping the level index and restarting the level.
 */
using Pitaya.Services;
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Foundation.Json;
using static TorreDor.TrackChangeLan;

namespace TorreDor
{
    public class SettingsMediator : ManagedMediator<ISettingsView>
    {
        [Inject] public IUser user { get; set; }
        [Inject] public IUserDataService userData { get; set; }
        [Inject] public IGeneral general{ get; set; }
        [Inject] public IFacebookService facebook { get; set; }
        [Inject] public IImageCachingService imageCachingService { get; set; }
        [Inject] public IPitayaService pitaya { get; set; }

        /// <summary>
        /// Dispatched with false whenever a changed name is written to the user model, in
        /// OnSelectHead and OnClose.
        /// </summary>
        [Inject] public SaveUserSignal saveuserData { get; set; }

        [Inject] public INoticeList noticeList { get; set; }

        [Inject] public ICommonConfirm commonConfirmContext { get; set; }
        [Inject] public IGachaItemDic gachaItemDic { get; set; }
        [Inject] public UpdateGachaDataSignal updateGachaData { get; set; }
        [Inject] public ICharacterInfoList avatarList { get; set; }

        [Inject] public ILocalizationSource localizationSource { get; set; }

        /// <summary>
        /// Raised with the new login state. OnSocialIDLoginStatusChanged handles it and uses it to
        /// restart the level and fetch the invite code again.
        /// </summary>
        [Inject] public SocialIDLoginStatusChangedSignal socialIDLoginStatusChanged { get; set; }

        [Inject] public ShowWaitNetworkSignal showWaitSignal { get; set; }
        [Inject] public ISettings settings { get; set; }

        [Inject]
        public IUserDataService userDataService { get; set; }
        [Inject] public IUIState uiState { get; set; }
        [Inject] public RenameSignal renameSignal { get; set; }
        [Inject] public TrackLangSignal trackLangSignal { get; set; }

        [Inject] public IAvatarAnimationList avatarAnimationList { get; set; }
        [Inject] public IAvatarItemDic avatarItemDic { get; set; }

        [Inject] public ILevelList levelList { get; set; }

        /// <summary>
        /// Dispatched first in the language-switch callback, so config is refreshed before texts
        /// are reloaded and the level restarts.
        /// </summary>
        [Inject] public RefreshFromConfigSignal refreshFromConfig { get; set; }

        /// <summary>
        /// Attaches handlers when the mediator is wired. Facebook login and image updates go to the
        /// handlers that only redraw the Facebook part of the view, not the whole of RefreshView.
        /// </summary>
        protected override void WireUp()
        {
            view.onClose                                          += OnClose;
            view.onIllegalName                                     += OnIllegalName;
            view.onLoginFacebook                                  += OnLoginFacebook;
            view.onSelectHead                                     += OnSelectHead;
            view.onAchivements                                    += View_onAchivements;
            view.onLogout                                         += View_onLogout;
            view.onFAQ                                            += OnFAQ;
            view.onFeedback                                       += OnFeedback;
            view.onLoginGPGC                                      += OnLoginGPGC;
            view.onSetLanguage                                      += View_onSetLanguage;

            socialIDLoginStatusChanged.AddListener(OnSocialIDLoginStatusChanged);
            facebook.onLogin                                      += UpdateLoginLabel;
            facebook.imageService.onImageUpdate                   += UpdateLoginProfile;
        }

        /// <summary>
        /// Runs the base escape handling first and then lets the view react to the same key press.
        /// </summary>
        protected override void OnEsc()
        {
            base.OnEsc();
            view.OnEsc();
        }

        /// <summary>
        /// Asks for confirmation before switching the language. Nothing changes unless the player
        /// confirms, because all work happens inside the dialog callback.
        /// </summary>
        private void View_onSetLanguage(string lang)
        {
            commonConfirmContext.btnLabel = localizationService.GetText("code_yes");
            commonConfirmContext.cancleBtnLabel = localizationService.GetText("code_no");
            commonConfirmContext.descLabel = localizationService.GetText("setting_language_switch_tip");
            commonConfirmContext.titleLabel = "";
            commonConfirmContext.callback = (() => {


                // The language is tracked from the current value to the new one. This must happen
                // before the assignment below, or "frm" would already hold the new language.
                var param = new TrackChangLangData
                {
                    frm = LocalFontContainer.Instance.language,
                    to =  lang
                };
                this.trackLangSignal.Dispatch(param);

                LocalFontContainer.Instance.language = lang;
                
                //更改语言
                view.ConfirmChangeLang();

                // The rebuild is queued on the main thread with a 1f delay argument, so it runs
                // after the view has handled ConfirmChangeLang.
                Loom.QueueOnMainThread(() =>
                {
                    refreshFromConfig.Dispatch();

                    // Clamps the restart level to the last valid index. With settings.maxLevel 50
                    // and user.maxLevelIndex 60 this gives 49, and with maxLevelIndex 12 it stays
                    // 12.
                    int maxLevelIndex = (user.maxLevelIndex <= settings.maxLevel - 1) ? user.maxLevelIndex : (settings.maxLevel - 1);
                    levelList.currentLevelIndex = maxLevelIndex;
                    // Reloads the localization texts for the language that was just stored in
                    // LocalFontContainer, so GetText returns new-language strings from here on.
                    localizationService.SetDataFromConfig(localizationSource.GetSourceByLang(LocalFontContainer.Instance.language));
                    // Cleanup is dispatched before the restart, so the restarted level is built
                    // with the reloaded config and texts.
                    managedViewEvent.Dispatch("!RestartCleanup");
                    managedViewEvent.Dispatch("!RestartLevel");

                    // 被覆盖的表层内，文本替换以后，重置他们的字体
                    GameObject[] uis = GameObject.FindGameObjectsWithTag("UI");
                    // Walks every object tagged "UI". The true argument includes inactive
                    // children, so hidden panels also get the right font and text before they are
                    // shown again.
                    foreach (var ui in uis)
                    {
                        var uiLabels = ui.GetComponentsInChildren<UILabel>(true);
                        foreach (var label in uiLabels)
                        {
                            label.CheckFont();
                        }

                        var localizationLables = ui.GetComponentsInChildren<LocalizationLabel>(true);
                        foreach (var label in localizationLables)
                        {
                            label.RefreshLabel();
                        }
                    }
                    
                }, 1f);
            });
            commonConfirmContext.state = CommonConfirmState.TwoButtons;
            managedViewEvent.Dispatch("!ShowCommonView");
        }

        /// <summary>
        /// Detaches the handlers, so the view, the login signal and the Facebook service stop
        /// calling into this mediator after teardown.
        /// </summary>
        protected override void TearDown()
        {
            view.onClose                                  -= OnClose;
            view.onIllegalName                            -= OnIllegalName;
            view.onLoginFacebook                          -= OnLoginFacebook;
            view.onSelectHead                             -= OnSelectHead;
            view.onAchivements                            -= View_onAchivements;
            view.onLogout                                 -= View_onLogout;
            view.onFAQ                                    -= OnFAQ;
            view.onFeedback                               -= OnFeedback;
            view.onLoginGPGC -= OnLoginGPGC;
            view.onSetLanguage                            -= View_onSetLanguage;
            socialIDLoginStatusChanged.RemoveListener(OnSocialIDLoginStatusChanged);
            facebook.onLogin                              -= UpdateLoginLabel;
            facebook.imageService.onImageUpdate           -= UpdateLoginProfile;
        }

        /// <summary>
        /// Opens the FAQ page only when settings.isValmetiaFAQ is positive. The service ID, app
        /// version, device type and OS version are appended as escaped query parameters.
        /// </summary>
        private void OnFAQ()
        {
            if (settings.isValmetiaFAQ > 0)
            {
                string appVersion = BuildEnvironmentConfig.current.appVersion;
                string device = Alsanor.Tracking.Parameters.DeviceType.type;
                string osVersion = Alsanor.Tracking.Parameters.OperatingSystem.version;
                // The separator is chosen by checking the jp URL for an existing query. With no
                // '?' the suffix starts "?SBSID=", otherwise it starts "&SBSID=". The same suffix
                // is then used for every language.
                string check = settings.valmetiaFAQUrl_jp.Contains("?") ? "&" : "?";
                string sbsid = "";
                bool isMerged = false;
                // Only the service ID output is used here. The merged flag is read but ignored.
                pitaya.GetServiceID(out isMerged, out sbsid);
                string extra = "";
                extra += (check + "SBSID=" + Uri.EscapeDataString(sbsid));
                extra += "&VERID=" + Uri.EscapeDataString(appVersion);
                extra += "&DEVICE=" + Uri.EscapeDataString(device);
                extra += "&OSVER=" + Uri.EscapeDataString(osVersion);
                // Only "jp", "en" and "zh_hant" open a page. Any other language value leaves the
                // button without effect.
                switch (LocalFontContainer.Instance.language)
                {
                    case "jp":
                        
                        Application.OpenURL(settings.valmetiaFAQUrl_jp + extra);
                        break;
                    case "en":
                        
                        Application.OpenURL(settings.valmetiaFAQUrl_en + extra);
                        break;
                    case "zh_hant":
                        
                        Application.OpenURL(settings.valmetiaFAQUrl_ch + extra);
                        break;
                }
            }
        }
        /// <summary>
        /// Builds the same escaped query suffix as OnFAQ, but opens the feedback URLs and adds an
        /// "ra" region parameter.
        /// </summary>
        private void OnFeedback()
        {
            if (settings.isValmetiaFAQ > 0)
            {
                string appVersion = BuildEnvironmentConfig.current.appVersion;
                string device = Alsanor.Tracking.Parameters.DeviceType.type;
                string osVersion = Alsanor.Tracking.Parameters.OperatingSystem.version;
                string check = settings.valmetiaFeedUrl_jp.Contains("?") ? "&" : "?";
                string sbsid = "";
                bool isMerged = false;
                pitaya.GetServiceID(out isMerged, out sbsid);
                string extra = "";
                extra +=(check + "SBSID=" + Uri.EscapeDataString(sbsid));
                extra += "&VERID=" + Uri.EscapeDataString(appVersion);
                extra += "&DEVICE=" + Uri.EscapeDataString(device);
                extra += "&OSVER=" + Uri.EscapeDataString(osVersion);

                switch (LocalFontContainer.Instance.language)
                {
                    case "jp":
                        Application.OpenURL(settings.valmetiaFeedUrl_jp + extra + "&ra=jp");
                        break;
                    case "en":
                        Application.OpenURL(settings.valmetiaFeedUrl_en + extra + "&ra=en");
                        break;
                    case "zh_hant":
                        // "zh_hant" sends the region value "cn" instead of repeating the language
                        // code.
                        Application.OpenURL(settings.valmetiaFeedUrl_ch + extra + "&ra=cn");
                        break;
                }
            }
        }
        /// <summary>
        /// Combines the runtime platform with the invite ID in parentheses, for example
        /// "Android(ABC123)".
        /// </summary>
        private string GetZendeskRequestSubject()
        {
            return Application.platform + "(" + ModelInstance.Instance.pitayaService.invite_id + ")";
        }
        /// <summary>
        /// Collects device and account facts as "Key:Value" tags.
        /// </summary>
        private string[] GetZendeskTags()
        {
            List<string> tags = new List<string>();
            tags.Add("User ID:" + ModelInstance.Instance.pitayaService.invite_id);
            tags.Add("Platform:" + Application.platform);
            // Parentheses in the OS string are replaced with "__" before the space-to-underscore
            // pass below.
            tags.Add("OSVersion:" + SystemInfo.operatingSystem.Replace("(", "__").Replace(")", "__"));
            tags.Add("Language:" + Application.systemLanguage);
            tags.Add("Device Model:" + SystemInfo.deviceModel);
            tags.Add("Device Type:" + SystemInfo.deviceType.ToString());
            tags.Add("Version:" + BuildEnvironmentConfig.current.appVersion);
            // Unity reports a negative battery level when it cannot read one, and that case is
            // written as "Unavailable".
            tags.Add("Battery Level:" + (SystemInfo.batteryLevel < 0 ? "Unavailable" : SystemInfo.batteryLevel.ToString()));
            tags.Add("Processor Frequency:" + string.Format("{0} MHz", SystemInfo.processorFrequency.ToString()));
            tags.Add("Memory Size:" + string.Format("{0} MB", SystemInfo.systemMemorySize.ToString()));
            tags.Add("Processor Type:" + SystemInfo.processorType);
            tags.Add("Processor Count:" + SystemInfo.processorCount.ToString());
            // Every space becomes '_' in keys and values alike, so "Device Model:Model A" becomes
            // "Device_Model:Model_A".
            for (int i = 0; i < tags.Count; i++)
            {
                tags[i] = tags[i].Replace(' ', '_');
            }
            return tags.ToArray();
        }
        private string GetZendeskAddtional()
        {
            return "";
        }


        /// <summary>
        /// Asks for confirmation before signing out. Only the confirm callback signs out of pitaya
        /// and hides the logout control.
        /// </summary>
        private void View_onLogout()
        {
            commonConfirmContext.btnLabel = localizationService.GetText("code_yes");
            commonConfirmContext.cancleBtnLabel = localizationService.GetText("code_no");
            commonConfirmContext.descLabel = localizationService.GetText("ui_googleplay_button_logout_warning");
            commonConfirmContext.titleLabel = "";
            commonConfirmContext.callback = (() => {
                pitaya.SignOut();
                view.HideLogout();
                   
            });
            commonConfirmContext.state = CommonConfirmState.TwoButtons;
            managedViewEvent.Dispatch("!ShowCommonView");


        }

        /// <summary>
        /// Shows the Play Games achievements when already authenticated. Otherwise it starts a
        /// Google Play sign-in with false and does not open the achievements.
        /// </summary>
        private void View_onAchivements()
        {
            if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
            {
                UnityEngine.Social.ShowAchievementsUI();
            }
            else
            {
                this.pitaya.GooglePlaySignin(false);
            }

        }

        /// <summary>
        /// Rebuilds the whole view from the user, Facebook and pitaya state, then calls
        /// view.Refresh once at the end.
        /// </summary>
        public override void RefreshView()
        {
            
            // When pitaya reports a login but Play Games is not authenticated, a silent Play Games
            // authentication is tried with no UI.
            if (!GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated() && this.pitaya.IsLoggedIn())
            {
                global::Alsanor.Services.Identity.GooglePlayIdentityProvider googlePlayIdentityProvider = new global::Alsanor.Services.Identity.GooglePlayIdentityProvider();
                googlePlayIdentityProvider.Silent = true;
                googlePlayIdentityProvider.Authenticate(delegate(global::Alsanor.Lambda.Control.Monad.Maybe<global::Alsanor.Services.Identity.Identity> result)
                {
                      
                });
            }
            // The rename flag is read and then reset, so only this refresh sees it.
            view.isRename = uiState.rename;
            uiState.rename = false;
            view.audioService = audioService;
            worldMapDragSignal.Dispatch();
            view.userHead = user.head;
            // An empty name is replaced with the localized default and stored back in the user
            // model. A later name comparison in OnClose or OnSelectHead then does not treat the
            // default as an edit.
            if (string.IsNullOrEmpty(user.userName))
            {
                user.userName = localizationService.GetText("common_new_defaultname");
            }
            view.name = user.userName;
            view.fbName = facebook.userName;

            string inviteCode = pitaya.invite_id;
            // With no cached invite code, one is requested after a 0.5f delay and
            // InviteCodeCallback fills it in. Otherwise the cached code is shown at once.
            if (string.IsNullOrEmpty(inviteCode))
            {
                Loom.QueueOnMainThread(() => {   pitaya.getInviteCode(SocialType.Facebook, InviteCodeCallback); }, 0.5f);
            }
            else
            {
                view.invite_code = localizationService.GetText("code_myID") + inviteCode;
                view.invite_code_copy = inviteCode;
                view.RefreshInviteCode();
            }
            if (facebook.state == FacebookState.LoggedIn)
            {
                // Cached profile images use the key "fb" plus the user ID. On a cache miss the
                // previous profile is left in place, not cleared.
                var sprite = imageCachingService.GetImage("fb" + facebook.userId);
                if (sprite != null)
                {
                    view.profile = sprite;
                }
                view.facebookID = facebook.facebookId;
                view.isFacebookLogin = true;
            }
            else
            {
                view.profile = null;
                view.facebookID = "";
                view.isFacebookLogin = false;

            }
            view.SetCurrency(user.currencyFree,user.currencyBuy,user.coinBuy,user.coinFree);
            noticeList.CheckByLevel(user.maxLevelIndex);
            string serviceId = "";
            bool isMerged = false;
            pitaya.GetServiceID(out isMerged , out serviceId);
            // The ID label prefix depends on the merged flag: "SERVICE ID: " when merged,
            // otherwise "MY ID: ".
            if (isMerged)
            {
                view.SetUserID("SERVICE ID: " + serviceId);
            }
            else
            {
                view.SetUserID("MY ID: " + serviceId);
            }
            // Passes true so the sound and music toggles get OnSound and OnMusic as their change
            // handlers.
            InitOptions(true);
            UpdateGPGCLoginLabel(pitaya.IsLoggedIn());
            view.RefreshFaceBtn(facebook.state == FacebookState.LoggedIn);
            
            view.Refresh();
        }

        /// <summary>
        /// Sets up both audio toggles with localized captions and the current user values. When
        /// withHandlers is false, null is passed and the toggles have no callback.
        /// </summary>
        private void InitOptions(bool withHandlers)
        {
            string localLeft = localizationService.GetText("ui_settings_left_option");
            string localRight = localizationService.GetText("ui_settings_right_option");
            string localSound = localizationService.GetText("ui_settings_sound_option");
            string localMusic = localizationService.GetText("ui_settings_music_option");
            view.InitSoundOption(user.hasSound, localSound, localLeft, localRight, withHandlers ? (Action<bool>)OnSound : null);
            view.InitMusicOption(user.hasMusic, localMusic, localLeft, localRight, withHandlers ? (Action<bool>)OnMusic : null);
        }

        /// <summary>
        /// Each toggle updates only its own flag, but SaveLocal applies and saves both flags
        /// together.
        /// </summary>
        private void OnSound(bool isOn)
        {
            user.hasSound = isOn;
            SaveLocal();
        }

        private void OnMusic(bool isOn)
        {
            user.hasMusic = isOn;
            SaveLocal();
        }

        /// <summary>
        /// Applies both preferences to the audio service right away, then writes the local user
        /// export to disk so the choice persists.
        /// </summary>
        private void SaveLocal()
        {
            audioService.SetUserPreferences(user.hasMusic, user.hasSound);
            userData.WriteToDisk(user.ExportLocal());
        }

        /// <summary>
        /// Handles the invite-code response. Anything other than status 200 is ignored, and a parse
        /// failure is logged together with the raw JSON.
        /// </summary>
        private void InviteCodeCallback(string json)
        {
            try
            {
                var httpResult = JSON.Deserialize(json);
                if (httpResult.GetInt("status", 0) == 200)
                {
                    // GetString is given null as its fallback when "code" is missing.
                    var code = httpResult.GetString("code", null);
                    // The invite text is pushed to the view only while it is visible or in the
                    // background. The code is still cached in pitaya.invite_id either way, so the
                    // next RefreshView can show it without a new request.
                    if (_viewState == UIFlow.ViewState.Visible || _viewState == UIFlow.ViewState.Background)
                    {
                        view.invite_code = localizationService.GetText("code_myID") + code;
                        view.invite_code_copy = code;
                        view.RefreshInviteCode();
                    }
                    pitaya.invite_id = code;
                    string serviceId = "";
                    bool isMerged = false;
                    pitaya.GetServiceID(out isMerged, out serviceId);
                    if (isMerged)
                    {
                        view.SetUserID("SERVICE ID: " + serviceId);
                    }
                    else
                    {
                        view.SetUserID("MY ID: " + serviceId);
                    }
                }

            }
            catch (Exception exception)
            {
                Log.Warning("Failed to load invite  data: " + json, exception.Message);
            }
        }

        /// <summary>
        /// Facebook login is blocked unless settings.IsInWhiteList passes, and a one-button notice
        /// is shown instead.
        /// </summary>
        private void OnLoginFacebook()
        {
            if (!settings.IsInWhiteList())
            {
                commonConfirmContext.descLabel = localizationService.GetText("common_tips_facebook_unavaliable");
                commonConfirmContext.state = CommonConfirmState.OneButton;
                managedViewEvent.Dispatch("!ShowCommonView");
                return;
            }
            // Only the LoggedOut state prompts for login, and facebook.Login runs only if the
            // player confirms. Every other state does nothing.
            switch (facebook.state)
            {
                case FacebookState.LoggedIn:
                    break;
                case FacebookState.LoggedOut:
                    commonConfirmContext.descLabel = localizationService.GetText("fb_login_notice");
                    commonConfirmContext.icon = "common_icon_error";
                    commonConfirmContext.state = CommonConfirmState.TwoButtonsIcon;
                    commonConfirmContext.callback = (() => { facebook.Login();});
                    managedViewEvent.Dispatch("!ShowCommonView");
                    break;
                case FacebookState.Loading:
                    break;
                case FacebookState.NotInit:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs on Facebook login. It updates only the Facebook ID, login flag and button, not the
        /// whole view.
        /// </summary>
        private void UpdateLoginLabel()
        {
            FacebookState state = facebook.state;
            if (state == FacebookState.LoggedIn)
            {
                view.facebookID = facebook.facebookId;
                view.isFacebookLogin = true;
            }
            else
            {
                view.facebookID = "";
                view.isFacebookLogin = false;
            }
            view.RefreshFacebookInfo();
            view.RefreshFaceBtn(state == FacebookState.LoggedIn);
            
        }

        /// <summary>
        /// Any pending name edit is committed and saved before the head-selection screen opens, so
        /// the edit is not lost when the screen changes. Unlike OnClose, it does not dispatch
        /// renameSignal.
        /// </summary>
        private void OnSelectHead()
        {
            if (view.name != user.userName)
            {
                user.userName = view.name;
                saveuserData.Dispatch(false);
            }

            audioService.Play(AudioId.NeutralButtonReal, true);
            managedViewEvent.Dispatch("!SelectHead");
        }

        /// <summary>
        /// Runs when the Facebook image service updates. It reads the profile again from the image
        /// cache, or clears it when not logged in.
        /// </summary>
        private void UpdateLoginProfile()
        {
            FacebookState state = facebook.state;
            if (state == FacebookState.LoggedIn)
            {
                view.profile = imageCachingService.GetImage("fb" + facebook.userId);
            }
            else
            {
                view.profile = null;
            }
            view.RefreshFacebookInfo();
            view.RefreshFaceBtn(state == FacebookState.LoggedIn);
        }

        /// <summary>
        /// Shows a one-button warning. The empty callback replaces whatever callback an earlier
        /// dialog left in the shared context.
        /// </summary>
        private void OnIllegalName()
        {
            commonConfirmContext.descLabel = localizationService.GetText("bad_words_warning");
            commonConfirmContext.callback = (() => { });
            commonConfirmContext.state = CommonConfirmState.OneButton;
            managedViewEvent.Dispatch("!ShowCommonView");
        }
        
        /// <summary>
        /// A changed name is saved and announced through renameSignal before the close event for
        /// this screen is dispatched.
        /// </summary>
        private void OnClose()
        {
            if (view.name != user.userName)
            {
                user.userName = view.name;
                this.renameSignal.Dispatch();
                saveuserData.Dispatch(false);
            }
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch(_screenId + "!Close");
        }

        /// <summary>
        /// When pitaya is already logged in, this offers logout instead of login. Otherwise it asks
        /// for confirmation before a Google Play sign-in.
        /// </summary>
        private void OnLoginGPGC()
        {
            if (pitaya.IsLoggedIn())
            {
                view.ShowLogout();
            }
            else
            {
                commonConfirmContext.btnLabel = localizationService.GetText("code_yes");
                commonConfirmContext.cancleBtnLabel = localizationService.GetText("code_no");
                commonConfirmContext.descLabel =  localizationService.GetText("googleplay_popup_desc_google");
                commonConfirmContext.titleLabel = "";
                commonConfirmContext.callback = (() =>
                {
                    // After confirmation, the wait indicator and sign-in are queued with a 0.4f
                    // delay argument.
                    Loom.QueueOnMainThread(() =>
                    {
                        showWaitSignal.Dispatch();
                        pitaya.GooglePlaySignin(false);    
                 
                    }, 0.4f);
                });
                commonConfirmContext.state = CommonConfirmState.TwoButtons;
                managedViewEvent.Dispatch("!ShowCommonView");
       
                // The AppsFlyer event is sent when the prompt is shown, whether or not the player
                // confirms. A failure is only logged, so it cannot stop the prompt.
                try
                {
                    Dictionary<string, string> sendMaps = new Dictionary<string, string>();
                    AppsFlyerSDK.AppsFlyer.trackRichEvent("af_login_by_googleplay", sendMaps);
                }
                catch (Exception)
                {
                    Debug.LogError("AppsFlyer:trackRichEvent Error");
                }

            }
        }
        /// <summary>
        /// Copies the pitaya login state into the view's flag.
        /// </summary>
        private void UpdateGPGCLoginLabel (bool isLogin)
        {
            view.isGPGCLogin = isLogin;
            if (isLogin)
            {
                view.gpgc_btn_txt = "";     
            }
            else
            {
                view.gpgc_btn_txt = "";  
            }
        }
        
        /// <summary>
        /// A login refreshes gacha data and restarts at the clamped highest level, with the same
        /// clamp as the language switch. For example, with maxLevel 50 and maxLevelIndex 60 the
        /// index becomes 49.
        /// </summary>
        private void OnSocialIDLoginStatusChanged(bool isLogin)
        {
            view.isGPGCLogin = isLogin;
            if (isLogin)
            {
                view.gpgc_btn_txt = "";
                updateGachaData.Dispatch();
                int maxLevelIndex = (user.maxLevelIndex <= settings.maxLevel - 1) ? user.maxLevelIndex : (settings.maxLevel - 1);
                levelList.currentLevelIndex = maxLevelIndex;
                managedViewEvent.Dispatch("!RestartCleanup");
                managedViewEvent.Dispatch("!RestartLevel");

            }
            else
            {
                view.gpgc_btn_txt = "";
            }
            // The invite code is requested again after every login or logout, because the account
            // behind it may have changed. The response also updates the displayed ID.
            pitaya.getInviteCode(SocialType.Facebook, InviteCodeCallback);
        }
    }



}
