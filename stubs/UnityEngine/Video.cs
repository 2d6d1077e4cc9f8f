// Stands in for Unity's video player (UnityEngine.Video.VideoPlayer, VideoClip): nothing is shown; a video that is
// played ends after it has played (four seconds: no clip ships; longer than the opening story waits to show its skip
// button) and raises loopPointReached, so code waiting for the end goes on. A player stopped, destroyed or hidden
// before then does not end.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
    }

    public class VideoPlayer : Behaviour
    {
        private const float PLAY_SECONDS = 4f;

        public delegate void EventHandler(VideoPlayer source);

        public VideoClip clip;
        public bool isPlaying;

        private float endAt;

        public event EventHandler loopPointReached;

        public void Play()
        {
            isPlaying = true;
            endAt = Time.time + PLAY_SECONDS;
            Engine.onFrame -= Played;
            Engine.onFrame += Played;
        }

        public void Stop()
        {
            isPlaying = false;
            Engine.onFrame -= Played;
        }

        private void Played()
        {
            if (!this || !gameObject.activeInHierarchy)
            {
                Stop();
                return;
            }
            if (Time.time < endAt)
            {
                return;
            }
            Stop();
            if (loopPointReached != null)
            {
                loopPointReached(this);
            }
        }
    }
}
