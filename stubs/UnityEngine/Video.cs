// Stands in for Unity's video player (UnityEngine.Video.VideoPlayer, VideoClip): nothing is shown; a video
// that is played ends at once and raises loopPointReached, so code waiting for the end goes on.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public VideoClip clip;
        public bool isPlaying;

        public event EventHandler loopPointReached;

        public void Play()
        {
            if (loopPointReached != null)
            {
                loopPointReached(this);
            }
        }

        public void Stop() { }
    }
}
