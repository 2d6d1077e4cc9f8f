// Stands in for Unity's animation, rendering, physics and audio components (UnityEngine.Animator, Animation,
// SpriteRenderer, Camera, colliders, Rigidbody2D, AudioSource, ParticleSystem): they keep what the code sets and draw,
// simulate and play nothing. An animation that is played ends at once.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Length is 0 whatever was played, unlike Unity, where it gives the state's length; IsName
    /// matches the stored name whole or as the part after a dot, so "Base Layer.Idle" matches a
    /// stored "Idle".
    /// </summary>
    public struct AnimatorStateInfo
    {
        internal string _name;

        public float length { get { return 0f; } }

        // The name may be the short state name or "Layer.State".
        public bool IsName(string name)
        {
            if (string.IsNullOrEmpty(_name) || string.IsNullOrEmpty(name))
            {
                return false;
            }
            return name == _name || name.EndsWith("." + _name, StringComparison.Ordinal);
        }
    }

    // Keeps its parameters and the state last played; it has no state machine, so triggers change no state.
    public class Animator : Behaviour
    {
        readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        readonly HashSet<int> _triggers = new HashSet<int>();

        public float speed = 1f;
        public string currentStateName;

        public static int StringToHash(string name)
        {
            // FNV-1a: stable across runs.
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public void Play(string stateName)
        {
            currentStateName = stateName;
        }

        public void SetTrigger(string name) { _triggers.Add(StringToHash(name)); }
        public void SetTrigger(int id) { _triggers.Add(id); }
        public void ResetTrigger(string name) { _triggers.Remove(StringToHash(name)); }
        public void ResetTrigger(int id) { _triggers.Remove(id); }
        public bool IsTriggerSet(string name) { return _triggers.Contains(StringToHash(name)); }

        public void SetInteger(string name, int value) { _ints[StringToHash(name)] = value; }

        public int GetInteger(string name)
        {
            int value;
            _ints.TryGetValue(StringToHash(name), out value);
            return value;
        }

        public void SetBool(string name, bool value) { _bools[StringToHash(name)] = value; }

        /// <summary>
        /// layerIndex is ignored: every layer reports the state last passed to Play.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { _name = currentStateName };
        }
    }

    public class AnimationClip : Object
    {
        public float length;

        public void SampleAnimation(GameObject go, float time) { }
    }

    public class AnimationState
    {
        public static implicit operator bool(AnimationState state)
        {
            return state != null;
        }

        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public float time;
        public WrapMode wrapMode;

        public float length { get { return clip != null ? clip.length : 0f; } }
    }

    // There are no authored clips: a clip the code names is made blank (length 0) when first asked for, and the
    // default clip is a blank one unless set. Playing ends at once: isPlaying is false right after Play.
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        AnimationClip _clip;

        public WrapMode wrapMode;
        public string lastPlayed;

        public AnimationClip clip
        {
            get
            {
                if (_clip == null)
                {
                    _clip = new AnimationClip { name = "default" };
                }
                return _clip;
            }
            set { _clip = value; }
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!_states.TryGetValue(name, out state))
                {
                    state = new AnimationState { name = name, clip = new AnimationClip { name = name } };
                    _states[name] = state;
                }
                return state;
            }
        }

        public int GetClipCount()
        {
            return Math.Max(_states.Count, 1);
        }

        public bool isPlaying { get { return false; } }

        public bool Play()
        {
            lastPlayed = clip != null ? clip.name : null;
            return true;
        }

        public bool Play(string animation)
        {
            lastPlayed = animation;
            return true;
        }

        public bool Play(string animation, PlayMode mode)
        {
            lastPlayed = animation;
            return true;
        }

        public void Stop() { }
        public void Stop(string name) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public int sortingOrder;
        public int sortingLayerID;
        public string sortingLayerName = "Default";

        /// <summary>
        /// Zero size at the transform's position, unlike Unity, where a renderer's bounds enclose
        /// what it draws.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        // The sprite's size in world units, scaled by the transform.
        public override Bounds bounds
        {
            get
            {
                Vector3 size = sprite != null ? sprite.bounds.size : Vector3.zero;
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x * scale.x, size.y * scale.y, size.z * scale.z));
            }
        }
    }

    public class Camera : Behaviour
    {
        // The first enabled camera tagged "MainCamera" in the scene, or null.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public RenderTexture targetTexture;

        public void Render() { }
        /// <summary>
        /// Both conversions return the point unchanged, unlike Unity, which maps it through the
        /// camera's projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size;
    }

    public class Collider2D : Behaviour
    {
    }

    public class EdgeCollider2D : Collider2D
    {
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        // Unit mass: an impulse changes the velocity by the force.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            // The mode is ignored, so even ForceMode2D.Force changes velocity by the whole force
            // at once, unlike Unity, which spreads Force over the physics step and divides it by
            // mass.
            velocity += force;
        }
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Rigidbody2D rigidbody;
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying;

        /// <summary>
        /// A clip that does not loop counts as finished at once, unlike Unity, where it plays for
        /// its length.
        /// </summary>
        public void Play() { isPlaying = loop; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
    }
}
