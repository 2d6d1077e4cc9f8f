/*
 * Mediates the in-game pause popup. Resume, quit and replay each play the button sound and act
 * through the flow event or a signal. The sound and music switches write to the user at once and
 * save the local data to disk.
 */
using System;

namespace TorreDor
{
    public class PauseMediator : ManagedMediator<IPauseView>
    {
        [Inject] public ResumeGameSignal resumeGame { get; set; }
        [Inject] public RestartLevelSignal restartLevel { get; set; }
        [Inject] public IUser user { get; set; }
        [Inject] public IUserDataService userData { get; set; }

        protected override void WireUp()
        {
            view.onResume += OnResume;
            view.onQuit += OnQuit;
            view.onReplay += OnReplay;
        }

        protected override void TearDown()
        {
            view.onResume -= OnResume;
            view.onQuit -= OnQuit;
            view.onReplay -= OnReplay;
        }

        /// <summary>
        /// Every refresh fetches all texts from localization. Both switches share the same left and
        /// right option texts and get OnSound or OnMusic as callbacks before Refresh redraws the
        /// view.
        /// </summary>
        public override void RefreshView()
        {
            view.pausedTitleText = localizationService.GetText("ui_paused_title");
            view.buttonQuitText = localizationService.GetText("button_quit");
            view.buttonResumeText = localizationService.GetText("button_resume");
            view.buttonReplayText = localizationService.GetText("button_retry");
            string left = localizationService.GetText("ui_settings_left_option");
            string right = localizationService.GetText("ui_settings_right_option");
            view.InitSoundOption(user.hasSound, localizationService.GetText("ui_settings_sound_option"), left, right, OnSound);
            view.InitMusicOption(user.hasMusic, localizationService.GetText("ui_settings_music_option"), left, right, OnMusic);
            view.Refresh();
        }

        /// <summary>
        /// Escape reaches OnResume only through IfAcceptingInput, not by a direct call.
        /// </summary>
        protected override void OnEsc()
        {
            base.OnEsc();
            IfAcceptingInput(OnResume);
        }

        /// <summary>
        /// The Resume flow event is dispatched before ResumeGameSignal.
        /// </summary>
        void OnResume()
        {
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch(_screenId + "!Resume");
            resumeGame.Dispatch();
        }

        void OnQuit()
        {
            audioService.Play(AudioId.NeutralButton, true);
            managedViewEvent.Dispatch(_screenId + "!Quit");
        }

        /// <summary>
        /// Replay sends no flow event of its own; it dispatches RestartLevelSignal with the screen
        /// id.
        /// </summary>
        void OnReplay()
        {
            audioService.Play(AudioId.NeutralButton, true);
            restartLevel.Dispatch(_screenId);
        }

        void OnSound(bool isOn)
        {
            user.hasSound = isOn;
            SaveLocal();
        }

        void OnMusic(bool isOn)
        {
            user.hasMusic = isOn;
            SaveLocal();
        }

        /// <summary>
        /// Both switches save the same way. The audio service gets the current music and sound pair
        /// first, then the user's local export is written to disk, so a switch takes effect and is
        /// kept at once.
        /// </summary>
        void SaveLocal()
        {
            audioService.SetUserPreferences(user.hasMusic, user.hasSound);
            userData.WriteToDisk(user.ExportLocal());
        }
    }
}
