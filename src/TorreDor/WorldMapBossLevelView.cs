/*
 * Boss level node that replays its selection animation on click and disables the Animation
 * component 0.8 seconds after the clip starts. StopAllCoroutines also cancels any bubble
 * coroutines the base class started on this component.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace TorreDor
{
    public class WorldMapBossLevelView : WorldMapLevelView_New
    {
        public int levelNum;
        public void PlayClickAnimation()
        {
            if (gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
                StartCoroutine(DelayDisableClickAnimation());
            }
        }
        private IEnumerator DelayDisableClickAnimation()
        {
            clickAnimation.enabled = true;
            yield return new WaitForEndOfFrame();
            clickAnimation.Play("node_selectedAnimation");
            yield return new WaitForSeconds(0.8f);
            clickAnimation.enabled = false;
        }


    }
}
