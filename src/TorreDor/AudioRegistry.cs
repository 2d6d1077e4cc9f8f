/*
 * Holds audio assets for the inspector and drives music tracks that move their AudioSource volume
 * toward a target on each physics step. FadeOut sets the target to zero, so FixedUpdate ramps the
 * volume down and stops the source. FadeIn cancels any pending coroutine, waits a delay and then
 * sets the volume straight to the playback level. A separate enabled flag starts or stops the
 * source without changing the playing flag, so re-enabling resumes a track that was playing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    [Serializable]
    public class EventAudioClip
    {
        public AudioId audioId;
        public AudioClip audioClip;
    }

    public class AudioRegistry : MonoBehaviour
    {
        public AudioSource soundAudioSource;
        public List<EventAudioClip> audioMap;
        public MusicStream[] musicStreams;
    }

    public class MusicStream : MonoBehaviour, IMusicStream
    {
        public float playbackVolume;

        /// <summary>
        /// Volume step per FixedUpdate, so fading from 0.5 to 0 takes 50 steps.
        /// </summary>
        const float fadeSpeed = .01f;
        float _targetVolume;

        bool _playing;
        bool _enabled;
        /// <summary>
        /// FadeOut clears this, so a delayed fade-in that was already waiting does nothing when it
        /// resumes.
        /// </summary>
        bool _fadeIn;

        // //
        // Inspector bound Unity Callbacks
        // //

        void Awake()
		{
			GetComponent<AudioSource>().volume = _targetVolume = 0;
		}

		void FixedUpdate()
		{
			if (GetComponent<AudioSource>().volume < _targetVolume)
            {
                GetComponent<AudioSource>().volume += fadeSpeed;
                if (GetComponent<AudioSource>().volume >= _targetVolume)
                {
                    GetComponent<AudioSource>().volume = _targetVolume;
                }
            }
            else if (GetComponent<AudioSource>().volume > _targetVolume)
            {
                GetComponent<AudioSource>().volume -= fadeSpeed;
                if (GetComponent<AudioSource>().volume <= _targetVolume)
                {
                    GetComponent<AudioSource>().volume = _targetVolume;

                    // Only a fade that ends at zero stops the source, so fading down to a non-zero
                    // target keeps it playing.
                    if (_targetVolume == 0)
                    {
                        GetComponent<AudioSource>().Stop();
                    }
                }
            }
		}

		// //
        // Public methods
        // //

        public bool IsPlay()
        {
            return _playing;
        }

        public void FadeIn(float delay)
        {
            StopAllCoroutines();

            _fadeIn = true;

            StartCoroutine(DelayFadeIn(delay));
        }

        IEnumerator<WaitForSeconds> DelayFadeIn(float delay)
        {
			yield return new WaitForSeconds(delay);

			if (!_fadeIn) {
                yield break;
			}

			_targetVolume = playbackVolume;
			GetComponent<AudioSource>().volume = _targetVolume;

            // A disabled stream is still marked playing without starting the source, so a later
            // enabled = true starts it.
            if (!GetComponent<AudioSource>().isPlaying && _enabled) {
                GetComponent<AudioSource>().Play();
			}

			_playing = true;
		}

		public bool FadeOut()
        {
            StopAllCoroutines();

            _fadeIn = false;

			var previous = _playing;

            _targetVolume = 0;
			_playing = false;

            // Returns the playing flag as it was before this call.
            return previous;
		}

		public bool enabled
        {
			set {

				if (_playing) {
					if (value && !_enabled) {
                        // Starting is deferred through Loom.QueueOnMainThread, while stopping
                        // happens at once.
                        Loom.QueueOnMainThread(() =>
                        {
                            GetComponent<AudioSource>().Play();
						});
					} else if (!value && _enabled) {
						GetComponent<AudioSource>().Stop();
					}
                }

				_enabled = value;
			}
		}
    }
}
