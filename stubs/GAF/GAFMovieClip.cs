// Stands in for the GAF runtime's movie clip (GAF.Core.GAFMovieClip, GAFInternal.Core.IGAFMovieClip) and the GAF
// namespaces the game imports. Nothing is drawn: a playing clip steps through framesCount frames at 30 frames a
// second and, on reaching its last frame or on stop(), stops and raises on_stop_play.
using System;
using UnityEngine;

namespace GAFInternal.Core
{
    // The type the clip's events hand to their handlers.
    public interface IGAFMovieClip
    {
    }
}

namespace GAF.Core
{
    using GAFInternal.Core;

    public class GAFMovieClipSettings
    {
        public bool playAutomatically = true;
        public string spriteLayerName = "Default";
        public int spriteLayerValue;
    }

    public class GAFMovieClip : MonoBehaviour, IGAFMovieClip
    {
        const float FramesPerSecond = 30f;

        // The clip's length in frames; an asset would say it, here a host may set it.
        public uint framesCount = 1;

        public readonly GAFMovieClipSettings settings = new GAFMovieClipSettings();

        public event Action<IGAFMovieClip> on_stop_play;

        uint currentFrame = 1;
        float frameTime;
        bool playing;

        void Start()
        {
            if (settings.playAutomatically)
            {
                gotoAndPlay(currentFrame);
            }
        }

        void Update()
        {
            if (!playing)
            {
                return;
            }
            frameTime += Time.deltaTime * FramesPerSecond;
            while (playing && frameTime >= 1f)
            {
                frameTime -= 1f;
                if (currentFrame >= getFramesCount())
                {
                    stop();
                }
                else
                {
                    currentFrame++;
                }
            }
        }

        public uint getFramesCount()
        {
            return Math.Max(1u, framesCount);
        }

        public void gotoAndPlay(uint frameNumber)
        {
            currentFrame = Math.Clamp(frameNumber, 1u, getFramesCount());
            frameTime = 0f;
            playing = true;
        }

        public void gotoAndStop(uint frameNumber)
        {
            currentFrame = Math.Clamp(frameNumber, 1u, getFramesCount());
            playing = false;
        }

        // The clip has a single sequence spanning all its frames.
        public void setSequence(string sequenceName, bool playImmediately)
        {
            currentFrame = 1;
            frameTime = 0f;
            playing = playImmediately;
        }

        public void stop()
        {
            playing = false;
            if (on_stop_play != null)
            {
                on_stop_play(this);
            }
        }
    }
}

// Imported by the game's files without naming any of their types.
namespace GAF.Unity
{
    internal static class NamespaceAnchor
    {
    }
}

namespace GAFInternal.Model
{
    internal static class NamespaceAnchor
    {
    }
}

namespace GAF.Asset.Data
{
    internal static class NamespaceAnchor
    {
    }
}

namespace GAF.demoFont.scripts
{
    internal static class NamespaceAnchor
    {
    }
}
