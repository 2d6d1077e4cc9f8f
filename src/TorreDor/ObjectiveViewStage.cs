/*
 * An objective icon of the in-game HUD: an ObjectiveView that also plays its collect animation
 * when the count left goes down. The first value it is given only sets the count.
 */
using UnityEngine;

namespace TorreDor
{
    public class ObjectiveViewStage : ObjectiveView
    {
        private const string COLLECT_TRIGGER = "Collect";

        public Animator animator;

        private int _lastValue = -1;

        public void PlayObjectiveAnimation(int value)
        {
            if (_lastValue >= 0 && value < _lastValue && animator != null)
            {
                animator.SetTrigger(COLLECT_TRIGGER);
            }
            _lastValue = value;
        }
    }
}
