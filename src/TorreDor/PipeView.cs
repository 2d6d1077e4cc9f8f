/*
 * The pipe drawn on a pipe item. SetPipe shows the piece named for the pipe's in and out
 * directions ("pipe" + from + to, e.g. "pipe03") among the pieces and hides the others; PlayAnimation
 * plays the flow animation when something moves through the pipe.
 */
using UnityEngine;

namespace TorreDor
{
    public class PipeView : MonoBehaviour
    {
        public GameObject[] pipes = new GameObject[0];
        public Animator animator;

        private string _currentPipe = "";

        public void SetPipe(string pipeName)
        {
            _currentPipe = pipeName;
            foreach (GameObject pipe in pipes)
            {
                if (pipe != null)
                {
                    pipe.SetActive(pipe.name == pipeName);
                }
            }
        }

        public void PlayAnimation()
        {
            if (animator != null)
            {
                animator.Play(_currentPipe);
            }
        }
    }
}
