/*
 * Moves its object along a PolyBezier. Setting curveToFollow starts a run from the path's start; speed is
 * the share of the path covered per second (1 / duration). onStarted fires on the first frame of a run.
 */
using System;
using UnityEngine;

namespace AlsanorFx
{
    public class PolyBezierAnimator : MonoBehaviour
    {
        public float speed = 1f;

        public event Action onStarted;

        private PolyBezier _curve;
        private float _progress;
        private bool _started;

        public PolyBezier curveToFollow
        {
            get { return _curve; }
            set
            {
                _curve = value;
                _progress = 0f;
                _started = false;
            }
        }

        private bool isRunning
        {
            get { return _curve != null && _progress < 1f; }
        }

        private void Update()
        {
            if (!isRunning)
            {
                return;
            }
            if (!_started)
            {
                _started = true;
                transform.position = _curve.Evaluate(0f);
                if (onStarted != null)
                {
                    onStarted();
                }
                return;
            }
            _progress = Mathf.Min(1f, _progress + speed * Time.deltaTime);
            transform.position = _curve.Evaluate(_progress);
        }
    }
}
