/*
 * Animates a UIPanel clip rect as a square mask. The mask grows from 1 to 4000 to reveal the start
 * screen and shrinks back to close it, raising onFadeInDone or onFadeOutDone when each fade
 * finishes. Before the fade-in, one background node is activated: the default node for players
 * below level index 3, otherwise a random entry from nodes. Each fade is started after all running
 * coroutines are stopped, so two fades never overlap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pitaya.Services;

namespace TorreDor
{
    public class StartView : WireableView, IStartView
    {
		public Action onFadeInDone { get; set; }

		public Action onFadeOutDone { get; set; }
        public GameObject[] nodes;

        public UIPanel maskPanel;

        public GameObject defaultNode;

        /// <summary>
        /// Size change per fixed update: 100 when growing, 110 when shrinking. A fade-in takes 40
        /// ticks (1 to 4000); a fade-out takes 37 ticks (4000 down to 40 after 36 ticks, then
        /// clamped to 1).
        /// </summary>
        private int step = 100;
        private int stepOut = 110;
        private int targetSize = 1;
        private int currSize = 1;

        public void Start( ){
            ForIPhoneX();
            this.maskPanel.SetRect(0, 0, 1f, 1f);
        }

        private void ForIPhoneX()
        {
            // This is integer division, so the ratio reaches 2 only when the height is at least
            // twice the width; such screens get the 0.88 scale.
            var ratio = Screen.height/Screen.width;
            if (ratio >= 2)
            {
                this.transform.localScale = new Vector3(0.88f, 0.88f);
            }
        }

        public void StartAnim(int maxLevel)
        {
            this.maskPanel.SetRect(0, 0, 1f, 1f);
            if(maxLevel < 3){
                ShowDefaultNode();
            }else{
                RandomShow();
            }
            
            this.StopAllCoroutines();
            StartCoroutine(FadeIn());
        }

        private void ShowDefaultNode(){
            for(var i=0; i < nodes.Length; i++){
                nodes[i].SetActive(false);
            }
            defaultNode.SetActive(true);
        }

		public void OnDelete()
		{
			this.StopAllCoroutines();
			// Coroutines cannot run on an inactive object, so the fade-out, and with it
			// onFadeOutDone, only happens when the view is active.
			if(this.gameObject.activeInHierarchy)
				StartCoroutine(FadeOut());
		}

		private IEnumerator FadeIn()
        {
			targetSize = 4000;
			currSize = 1;
            while (targetSize > currSize)
            {
                currSize = Mathf.Min(targetSize, currSize + step);
                this.maskPanel.SetRect(0, 0, currSize, currSize);
                yield return new WaitForFixedUpdate();
            }
            if ( this.onFadeInDone != null )
				this.onFadeInDone();
        }
		
		private IEnumerator FadeOut()
        {
			yield return new WaitForSeconds(0.6f);
			targetSize = 1;
			currSize = 4000;
            while (targetSize < currSize)
            {
                currSize = Mathf.Max(targetSize, currSize - stepOut);
                this.maskPanel.SetRect(0, 0, currSize, currSize);
                yield return new WaitForFixedUpdate();
            }
            if ( this.onFadeOutDone != null )
				this.onFadeOutDone();
        }

        ///Start Effect
        private void RandomShow()
        {
            if (nodes == null || nodes.Length == 0)
            {
                return;
            }

            // The int overload of Random.Range excludes the upper bound, so count is always a
            // valid index and exactly one node ends up active.
            var count = UnityEngine.Random.Range(0, nodes.Length);
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i].SetActive(i == count);
            }
        }
    }
}
