/*
 * The pause menu's view: the resume, quit and replay presses raise their events when a listener is
 * attached, and the sound and music rows flip a stored flag and pass the new value to the handler
 * given at init. Label texts are set through write-only properties and reach the labels only when
 * Refresh runs.
 */
using System;

namespace TorreDor
{
	public class PauseView : WireableView, IPauseView
	{
		public event Action onResume;

		public event Action onQuit;

		public event Action onReplay;

		public UILabel pausedTitle;
		public UILabel buttonQuit;
		public UILabel buttonResume;
		public UILabel buttonReplay;
		public UILabel soundOption;
		public UILabel musicOption;

		private bool hasSound;
		private bool hasMusic;
		private Action<bool> soundHandler;
		private Action<bool> musicHandler;

		/// <summary>
		/// Set from outside and read only by Refresh, so a new text shows only after Refresh is
		/// called.
		/// </summary>
		public string pausedTitleText { private get; set; }

		public string buttonQuitText { private get; set; }

		public string buttonResumeText { private get; set; }

		public string buttonReplayText { private get; set; }

		public override void Refresh()
		{
			pausedTitle.text = pausedTitleText;
			buttonQuit.text = buttonQuitText;
			buttonResume.text = buttonResumeText;
			buttonReplay.text = buttonReplayText;
		}

		public void InitSoundOption(bool hasSound, string soundOption, string leftOption, string rightOption, Action<bool> handler)
		{
			this.hasSound = hasSound;
			this.soundOption.text = soundOption;
			soundHandler = handler;
		}

		public void InitMusicOption(bool isOn, string optionText, string leftText, string rightText, Action<bool> handler)
		{
			hasMusic = isOn;
			musicOption.text = optionText;
			musicHandler = handler;
		}

		public void OnResume()
		{
			if (onResume != null)
				onResume();
		}

		public void OnQuit()
		{
			if (onQuit != null)
				onQuit();
		}

		public void OnReplay()
		{
			if (onReplay != null)
				onReplay();
		}

		/// <summary>
		/// The flag flips first, so the handler gets the new state: a row started with hasSound
		/// true passes false on the first press.
		/// </summary>
		public void OnSound()
		{
			hasSound = !hasSound;
			if (soundHandler != null)
				soundHandler(hasSound);
		}

		public void OnMusic()
		{
			hasMusic = !hasMusic;
			if (musicHandler != null)
				musicHandler(hasMusic);
		}
	}
}
