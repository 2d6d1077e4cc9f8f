/*
 * An IAudioService that plays and fades nothing. Queries report that no stream is playing, and
 * GetMusicStream returns null.
 */
using UnityEngine;

namespace TorreDor
{
    public class HeadlessAudioService : IAudioService
    {
        public void Play(AudioId audioEvent, bool vc)
        {
        }

        public void SetUserPreferences(bool musicEnabled, bool soundEnabled)
        {
        }

        public IMusicStream GetMusicStream(MusicStreamId id)
        {
            return null;
        }

        public void Crossfade(MusicStreamId @from, MusicStreamId to, bool isEventReplace)
        {
        }

        public void FadeIn(MusicStreamId id, float delay = 0)
        {
        }

        /// <summary>
        /// Returns false, so callers branching on a fade having started take the no-fade path.
        /// </summary>
        public bool FadeOut(MusicStreamId id)
        {
            return false;
        }

        public bool IsPlay(MusicStreamId id)
        {
            return false;
        }
    }
}
