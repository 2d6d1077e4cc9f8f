/*
 * The settings screen: the player's name (an input the player edits; the mediator takes it on close
 * or before the head choice; an empty one is refused through onIllegalName), head, ids and invite
 * code, the paid and free diamonds and coins, the sound and music switches, the Facebook and
 * Google Play sign-in parts, and the language choice.
 * The mediator sets the values and calls Refresh; the switches call back the handlers given with
 * InitSoundOption and InitMusicOption with their new state. The buttons raise the events.
 */
using System;
using calmefen;
using UnityEngine;

namespace TorreDor
{
    public class SettingsView : WireableView, ISettingsView
    {
        public event Action onClose;
        public event Action onLoginFacebook;
        public event Action onSelectHead;
        public event Action onAchivements;
        public event Action onLoginGPGC;
        public event Action onLogout;
        public event Action onIllegalName;
        public event Action<string> onSetLanguage;
        public event Action onFAQ;
        public event Action onFeedback;

        public UIInput nameInput;
        public UITexture headTexture;
        public UILabel userIDLabel;
        public UILabel inviteCodeLabel;

        public UILabel fbNameLabel;
        public UILabel facebookIDLabel;
        public UI2DSprite profileSprite;
        public GameObject facebookButton;

        public UILabel gpgcLabel;
        public GameObject gpgcLoggedInMark;
        public GameObject logoutButton;

        public UILabel currencyFreeLabel;
        public UILabel currencyBuyLabel;
        public UILabel coinBuyLabel;
        public UILabel coinFreeLabel;

        public UILabel soundOption;
        public UILabel musicOption;
        public UILabel soundState;
        public UILabel musicState;

        public GameObject languagePanel;

        /// <summary>
        /// Local copies of the two switch states; OnSound and OnMusic flip them on each tap, and
        /// true shows the left text, false the right.
        /// </summary>
        private bool hasSound;
        private bool hasMusic;
        private string leftSoundText;
        private string rightSoundText;
        private string leftMusicText;
        private string rightMusicText;
        /// <summary>
        /// Given with InitSoundOption and InitMusicOption and called with the new state after every
        /// flip.
        /// </summary>
        private Action<bool> soundHandler;
        private Action<bool> musicHandler;

        public IAudioService audioService { get; set; }
        public bool isFacebookLogin { get; set; }
        public bool isRename { get; set; }
        public int userHead { get; set; }
        public string facebookID { get; set; }
        public string fbName { get; set; }
        public Sprite profile { get; set; }
        public string invite_code { get; set; }
        public string invite_code_copy { get; set; }

        /// <summary>
        /// The name in the input, as the player has edited it.
        /// </summary>
        public new string name
        {
            // The new modifier hides the name inherited from the Unity object: through a
            // SettingsView reference it reads the input, while through a base-type reference it
            // still reads the object's name.
            get { return nameInput.value; }
            set { nameInput.value = value; }
        }

        public bool isGPGCLogin
        {
            // Write-only: the value only shows or hides the signed-in mark.
            set { NGUITools.SetActive(gpgcLoggedInMark, value); }
        }

        public string gpgc_btn_txt
        {
            set { gpgcLabel.text = value; }
        }

        public override void Refresh()
        {
            // The texture path is built from the id, so head 3 loads "mail_texture/head_3".
            // Refresh also closes the language choice, so the screen opens without it.
            headTexture.mainTexture = ResourcesEx.LoadResourcesOrLocal<Texture>("mail_texture/head_" + userHead);
            RefreshFacebookInfo();
            NGUITools.SetActive(languagePanel, false);
        }

        public void RefreshFacebookInfo()
        {
            // The Facebook name shows only while isFacebookLogin is true; the id label and picture
            // are set either way, and the picture is hidden when there is none.
            fbNameLabel.text = isFacebookLogin ? fbName : "";
            facebookIDLabel.text = facebookID;
            profileSprite.sprite2D = profile;
            NGUITools.SetActive(profileSprite.gameObject, profile != null);
        }

        public void RefreshInviteCode()
        {
            inviteCodeLabel.text = invite_code;
        }

        public void RefreshFaceBtn(bool value)
        {
            // true hides the Facebook button, false shows it.
            NGUITools.SetActive(facebookButton, !value);
        }

        public void SetCurrency(int currencyFree, int currencyBuy, int coinBuy, int coinFree)
        {
            // The parameters fill the labels in the order free diamonds, paid diamonds, paid
            // coins, free coins, so callers must pass them in that order.
            currencyFreeLabel.text = currencyFree.ToString();
            currencyBuyLabel.text = currencyBuy.ToString();
            coinBuyLabel.text = coinBuy.ToString();
            coinFreeLabel.text = coinFree.ToString();
        }

        public void SetUserID(string userID)
        {
            userIDLabel.text = userID;
        }

        public void InitSoundOption(bool hasSound, string soundOption, string leftOption, string rightOption, Action<bool> handler)
        {
            // Stores the texts and handler and shows the state, but does not call the handler;
            // only a tap does.
            this.hasSound = hasSound;
            this.soundOption.text = soundOption;
            leftSoundText = leftOption;
            rightSoundText = rightOption;
            soundHandler = handler;
            soundState.text = hasSound ? leftSoundText : rightSoundText;
        }

        public void InitMusicOption(bool isOn, string optionText, string leftText, string rightText, Action<bool> handler)
        {
            hasMusic = isOn;
            musicOption.text = optionText;
            leftMusicText = leftText;
            rightMusicText = rightText;
            musicHandler = handler;
            musicState.text = hasMusic ? leftMusicText : rightMusicText;
        }

        public void ShowLogout()
        {
            NGUITools.SetActive(logoutButton, true);
        }

        public void HideLogout()
        {
            NGUITools.SetActive(logoutButton, false);
        }

        /// <summary>
        /// The language is switched: the choice closes.
        /// </summary>
        public void ConfirmChangeLang()
        {
            NGUITools.SetActive(languagePanel, false);
        }

        public void OnEsc()
        {
            // Escape first closes an open language choice; only when it is closed does escape try
            // to close the screen through OnClose and its checks.
            if (languagePanel.activeSelf)
            {
                NGUITools.SetActive(languagePanel, false);
            }
            else
            {
                OnClose();
            }
        }

        public void OnClose()
        {
            // The order of the checks matters: when LockUI refuses, the name is not checked and
            // onIllegalName is not raised; when the name is empty, the screen stays open.
            if (LockUI() && IsLegalName() && onClose != null)
            {
                onClose();
            }
        }

        /// <summary>
        /// An empty name is not taken: onIllegalName is raised instead.
        /// </summary>
        private bool IsLegalName()
        {
            // Whitespace counts as empty, so a name of "   " is refused just like "".
            if (!string.IsNullOrWhiteSpace(name))
                return true;
            if (onIllegalName != null)
                onIllegalName();
            return false;
        }

        public void OnSound()
        {
            // No LockUI here, so quick taps each flip the state: on, a tap turns it off (right
            // text, handler(false)), another tap turns it on again.
            hasSound = !hasSound;
            soundState.text = hasSound ? leftSoundText : rightSoundText;
            if (soundHandler != null)
                soundHandler(hasSound);
        }

        public void OnMusic()
        {
            hasMusic = !hasMusic;
            musicState.text = hasMusic ? leftMusicText : rightMusicText;
            if (musicHandler != null)
                musicHandler(hasMusic);
        }

        public void OnSelectHead()
        {
            // The name is checked here too, so the head choice opens only with a non-empty name in
            // the input.
            if (LockUI() && IsLegalName() && onSelectHead != null)
                onSelectHead();
        }

        public void OnLoginFacebook()
        {
            if (LockUI() && onLoginFacebook != null)
                onLoginFacebook();
        }

        public void OnLoginGPGC()
        {
            if (LockUI() && onLoginGPGC != null)
                onLoginGPGC();
        }

        public void OnLogout()
        {
            if (LockUI() && onLogout != null)
                onLogout();
        }

        public void OnAchivements()
        {
            if (LockUI() && onAchivements != null)
                onAchivements();
        }

        public void OnFAQ()
        {
            if (LockUI() && onFAQ != null)
                onFAQ();
        }

        public void OnFeedback()
        {
            if (LockUI() && onFeedback != null)
                onFeedback();
        }

        public void OnLanguage()
        {
            // Opens the choice without LockUI; it closes on escape, on Refresh or through
            // ConfirmChangeLang.
            NGUITools.SetActive(languagePanel, true);
        }

        /// <summary>
        /// A language button of the choice: lang is its code ("jp", "en", "zh_hant"). The language
        /// in use changes nothing.
        /// </summary>
        public void OnSetLanguage(string lang)
        {
            // A different code is only passed on; the choice stays open until ConfirmChangeLang
            // closes it.
            if (lang != LocalFontContainer.Instance.language && onSetLanguage != null)
            {
                onSetLanguage(lang);
            }
        }
    }
}
