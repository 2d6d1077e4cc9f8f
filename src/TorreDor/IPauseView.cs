/*
 * Pause screen with resume, quit and replay events, write-only label strings, and two option
 * initialisers for sound and music.
 */
using System;
using Alsanor.Foundation;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IPauseView : IWireableView, IMediatableView
    {
        event Action onResume;
        event Action onQuit;
        event Action onReplay;
        string pausedTitleText { set; }
        string buttonQuitText { set; }
        string buttonResumeText { set; }
        string buttonReplayText { set; }

        /// <summary>
        /// Each option initialiser receives its current bool state, the text for the option and its
        /// two sides, and an Action&lt;bool&gt; handler.
        /// </summary>
        void InitSoundOption(bool hasSound, string soundOption, string leftOption, string rightOption, Action<bool> handler);
        void InitMusicOption(bool isOn, string optionText, string leftText, string rightText, Action<bool> handler);
    }
}
