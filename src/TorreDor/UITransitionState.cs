/*
 * Shared count of views currently animating, plus the longest transition duration any of them has
 * registered. The duration only grows while a view is in transition and returns to 0 when the last
 * one unregisters. For example, registering 0.2 and then 0.35 leaves 0.35 until the count reaches
 * zero.
 */
using System;

namespace TorreDor
{
    public class UITransitionState : IUITransitionState
    {
        public bool transitionsActive
        {
            get
            {
                return _amountViewsInTransition > 0;
            }
        }

        public int amountViewsInTransition
        {
            get
            {
                return _amountViewsInTransition;
            }
        }

        public float transitionDuration
        {
            get
            {
                return _transitionDuration;
            }
        }

        private int _amountViewsInTransition;

        private float _transitionDuration;

        public void RegisterTransition()
        {
            _amountViewsInTransition += 1;
        }

        public void UnregisterTransition()
        {
            _amountViewsInTransition -= 1;
            Log.Assert(_amountViewsInTransition >= 0, "_amountViewsInTransition should never be less then 0");

            // Testing < 1 instead of == 0 also resets the duration if the count has gone negative.
            if (_amountViewsInTransition < 1)
            {
                _transitionDuration = 0;
            }
        }

        public void RegisterTransitionDuration(float duration)
        {
            _transitionDuration = Math.Max(duration, _transitionDuration);
        }
    }
}
