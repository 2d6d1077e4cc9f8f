/*
 * The audio service component on the Services object. Nothing is played: it keeps the music and
 * sound switches that SetUserPreferences gets (the user model keeps them saved as hasMusic and
 * hasSound) and which music streams are faded in.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class AudioService : MonoBehaviour, IAudioService
    {
        public bool musicEnabled { get; private set; } = true;

        public bool soundEnabled { get; private set; } = true;

        private readonly HashSet<MusicStreamId> _playing = new HashSet<MusicStreamId>();

        public void Play(AudioId audioId, bool volumeCtr = true)
        {
        }

        public void SetUserPreferences(bool musicEnabled, bool soundEnabled)
        {
            this.musicEnabled = musicEnabled;
            this.soundEnabled = soundEnabled;
        }

        /// <summary>
        /// There are no music tracks to hand out.
        /// </summary>
        public IMusicStream GetMusicStream(MusicStreamId id)
        {
            return null;
        }

        public void Crossfade(MusicStreamId from, MusicStreamId to, bool isEventReplace)
        {
            FadeOut(from);
            FadeIn(to);
        }

        public void FadeIn(MusicStreamId id, float delay = 0.0f)
        {
            _playing.Add(id);
        }

        /// <summary>
        /// True when the stream was playing and is now stopped.
        /// </summary>
        public bool FadeOut(MusicStreamId id)
        {
            return _playing.Remove(id);
        }

        public bool IsPlay(MusicStreamId id)
        {
            return _playing.Contains(id);
        }
    }
}
