// Stands in for NGUI's tweens (UITweener, TweenAlpha, TweenPosition) and UISpriteAnimation: a playing tween moves
// from its start to its end value over duration seconds of frames, then disables itself and runs onFinished; a sprite
// animation steps through its atlas frames and, when not looping, raises onAnimationEnd after the last one.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public static UITweener current;

    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float factor;

    public float tweenFactor
    {
        get { return factor; }
    }

    protected abstract void OnUpdate(float factor);

    // Plays forward from where the tween is; it runs in Update while enabled.
    public void Play()
    {
        enabled = true;
    }

    public void ResetToBeginning()
    {
        factor = 0f;
        OnUpdate(0f);
    }

    void Update()
    {
        factor = duration > 0f ? Mathf.Min(1f, factor + Time.deltaTime / duration) : 1f;
        OnUpdate(factor);
        if (factor >= 1f)
        {
            enabled = false;
            UITweener previous = current;
            current = this;
            try
            {
                EventDelegate.Execute(onFinished);
            }
            finally
            {
                current = previous;
            }
        }
    }
}

// Fades the widget or panel on its object.
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value
    {
        get
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                return widget.alpha;
            }
            UIPanel panel = GetComponent<UIPanel>();
            return panel != null ? panel.alpha : 1f;
        }
        set
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.alpha = value;
            }
            UIPanel panel = GetComponent<UIPanel>();
            if (panel != null)
            {
                panel.alpha = value;
            }
        }
    }

    protected override void OnUpdate(float factor)
    {
        value = from + (to - from) * factor;
    }
}

// Moves its object's local position.
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}

// The frames are the atlas sprites whose names start with namePrefix, in name order. With no frames a one-shot
// animation ends on the next frame.
[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
    public int framesPerSecond = 30;
    public string namePrefix = "";
    public bool loop = true;

    public event Action onAnimationEnd;

    readonly List<string> frames = new List<string>();
    bool playing;
    float time;

    public void RebuildSpriteList()
    {
        frames.Clear();
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null && sprite.atlas != null)
        {
            foreach (UISpriteData data in sprite.atlas.spriteList)
            {
                if (data.name != null && data.name.StartsWith(namePrefix ?? "", StringComparison.Ordinal))
                {
                    frames.Add(data.name);
                }
            }
            frames.Sort(StringComparer.Ordinal);
        }
    }

    public void Play()
    {
        playing = true;
        time = 0f;
        enabled = true;
    }

    void Update()
    {
        if (!playing)
        {
            return;
        }
        time += Time.deltaTime;
        int frame = framesPerSecond > 0 ? (int)(time * framesPerSecond) : 0;
        if (frames.Count > 0)
        {
            GetComponent<UISprite>().spriteName = frames[loop ? frame % frames.Count : Math.Min(frame, frames.Count - 1)];
        }
        if (!loop && (frame >= frames.Count || framesPerSecond <= 0))
        {
            playing = false;
            if (onAnimationEnd != null)
            {
                onAnimationEnd();
            }
        }
    }
}
