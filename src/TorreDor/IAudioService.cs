/*
 * Contract for audio playback. Play fires an AudioId cue, with volume control on by default. Music
 * streams are fetched, faded in after an optional delay, faded out, crossfaded and checked by
 * MusicStreamId. SetUserPreferences switches music and sound separately.
 */
using System.Linq;
using UnityEngine;

namespace TorreDor {
    public interface IAudioService {
		void 	Play(AudioId audioId, bool volumeCtr = true);
		void	SetUserPreferences(bool musicEnabled, bool soundEnabled);
        IMusicStream GetMusicStream(MusicStreamId id);
        void Crossfade(MusicStreamId from, MusicStreamId to, bool isEventReplace = false);

		void FadeIn(MusicStreamId id, float delay = 0.0f);
        bool FadeOut(MusicStreamId id);
        bool IsPlay(MusicStreamId id);
	}
}
