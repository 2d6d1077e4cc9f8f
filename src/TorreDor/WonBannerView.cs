/*
 * Fades a win banner in after a short delay, shows a celebration skeleton halfway through the
 * fade, and raises onContinue half a second after that skeleton's animation ends. Remove hides the
 * skeleton and drops its End handler so that a later Refresh starts from a clean state.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TorreDor
{
	public class WonBannerView : WireableView, IWonBannerView
	{
		public string titleText { private get; set; }

		public event Action onContinue;

		float alphaStep = 0.025f;
		public Spine.Unity.SkeletonAnimation yeah_ske;

		public UIPanel viewPanel;
		public override void Refresh()
		{
			viewPanel.alpha = 0;
			StartCoroutine(ShowPanel());
		}
		private IEnumerator ShowPanel()
		{
			yield return new WaitForSeconds(0.4f);
			// With alphaStep at 0.025, each half of the fade takes about 20 frames.
			while (viewPanel.alpha < 0.5f)
			{
				viewPanel.alpha += alphaStep;
				yield return new WaitForEndOfFrame();
			}
			yeah_ske.gameObject.SetActive(true);
			yeah_ske.state.End += OnHandleLastHarrah;
			while (viewPanel.alpha < 0.999f)
			{
				viewPanel.alpha += alphaStep;
				yield return new WaitForEndOfFrame();
			}
			viewPanel.alpha = 1;

		}
		public override void Remove()
		{
			yeah_ske.gameObject.SetActive(false);
			yeah_ske.state.End -= OnHandleLastHarrah;
			viewPanel.alpha = 0;
		}

		void OnHandleLastHarrah(Spine.AnimationState state, int trackIndex)
		{
			yeah_ske.gameObject.SetActive(false);
			yeah_ske.state.End -= OnHandleLastHarrah;
			StartCoroutine(DelayInvoke(FlyBarnnerEnd, 0.5f));
		}
		public void FlyBarnnerEnd()
		{
			onContinue();
		}
	}
}
