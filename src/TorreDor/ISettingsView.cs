/*
 * Declares the settings screen view that the mediator layer drives. User actions leave through
 * Action events, and only onSetLanguage carries a value, the chosen language string. The mediator
 * pushes state back in through properties and the Refresh, Init and Set methods.
 */
using System;
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
 {
    public interface ISettingsView : IWireableView, IMediatableView{
		event Action onClose;
		event Action onLoginFacebook;
		event Action onSelectHead;
		event Action onAchivements;
		event Action onLoginGPGC;
		event Action onLogout;
		event Action onIllegalName;
		event Action<string> onSetLanguage;
		event Action onFAQ;
		event Action onFeedback;

		void RefreshFacebookInfo();
		void RefreshInviteCode();
		IAudioService audioService { get; set; }
		bool isFacebookLogin { get; set; }
		bool isRename { get; set; }
		int userHead { get; set; }
		string facebookID { get; set; }
		string name { get; set; }
		string fbName { get; set; }
		Sprite profile { get; set; }
		string invite_code { get; set; }

        string invite_code_copy { get; set; }


        /// <summary>
        /// isGPGCLogin and gpgc_btn_txt are set-only, so the view can be told this state, but it
        /// cannot be read back through this interface.
        /// </summary>
        bool isGPGCLogin { set; }

        string gpgc_btn_txt { set; }

        void SetCurrency(int currencyFree, int currencyBuy, int coinBuy, int coinFree);

		/// <summary>
		/// InitSoundOption and InitMusicOption each take an Action&lt;bool&gt; handler, so toggle
		/// changes come back through that callback rather than through the events above.
		/// </summary>
		void InitSoundOption(bool hasSound, string soundOption, string leftOption, string rightOption, Action<bool> handler);


		void InitMusicOption(bool isOn, string optionText, string leftText, string rightText, Action<bool> handler);

		void SetUserID(string userID);
		void ShowLogout();
		void HideLogout();
		void ConfirmChangeLang();
		void RefreshFaceBtn(bool value);

		void OnEsc ();

	}
}
