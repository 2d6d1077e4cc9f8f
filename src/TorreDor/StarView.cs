using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    /// <summary>
    /// Drives a star's Animator through two triggers. Reset and Activate each clear both triggers
    /// before setting theirs, so a trigger still pending from an earlier call cannot fire later.
    /// </summary>
    public class StarView : MonoBehaviour
    {
        public Animator animator;

        public void Reset()
        {
            // The reset trigger is set only when the star is active in the hierarchy; Activate has
            // no such check.
            if (gameObject.activeInHierarchy)
            {
                animator.ResetTrigger(resetId);
                animator.ResetTrigger(playId);
                animator.SetTrigger(resetId);
            }
        }

        public void Activate()
        {
            animator.ResetTrigger(resetId);
            animator.ResetTrigger(playId);
            animator.SetTrigger(playId);
        }

        /// <summary>
        /// The trigger names are hashed once per instance rather than on every call.
        /// </summary>
        readonly int playId = Animator.StringToHash("Play");
        readonly int resetId = Animator.StringToHash("Reset");
    }
}
