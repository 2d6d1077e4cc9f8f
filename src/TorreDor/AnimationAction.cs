/*
 * Two public methods switch this component's own GameObject active or inactive.
 */
using UnityEngine;

namespace TorreDor
{
    public class AnimationAction : MonoBehaviour
    {   
        public void OnShown()
        {
            gameObject.SetActive(true);
        }
        
        public void OnHidden()
        {
            gameObject.SetActive(false);
        }
    }
}
