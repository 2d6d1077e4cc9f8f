/*
 * Animates the gacha level gauge. Each level gained fills the bar from 0.01 to full with a
 * quadratic ease-in, raises the shown level by one and plays the level-up sound and animator
 * cycle. Reset puts the bar and label back at the old level.
 */
using UnityEngine;
using Alsanor.Utils;
using System.Collections;
using TorreDor;

public class GachaItemScoreUp : MonoBehaviour
{
	public UISprite progressBar;
	public UILabel levelNum;
	public float chargeDuration;
	public Animator progressAnimator;
	public float progressBarDelay;
	public float progressBarDuration;

	public void Reset(int oldlevel)
	{
		progressBar.fillAmount = 0.01f;
		levelNum.text = oldlevel + "";
		progressAnimator.SetInteger("state", 0);

	}
	
	public IEnumerator AnimatorScoreUp(int fromLevel, int toLevel)
	{ 
		// Runs one pass per level gained, so going from 3 to 5 shows 4 and then 5. No pass runs
		// when toLevel isn't above fromLevel.
		for(int i=1;i<=toLevel - fromLevel;++i) {
			DefaultButton.audioService.Play(AudioId.GachaGageUp, false);
			
			yield return StartCoroutine ( AnimateProgress(chargeDuration, 0.01f, 1f, Equations.QuadEaseIn) );
			levelNum.text = i + fromLevel + "";
			DefaultButton.audioService.Play(AudioId.GachaLevelUp, false);
			yield return new WaitForSeconds(progressBarDelay);
			progressAnimator.SetInteger("state", 1);	//start
			yield return new WaitForSeconds(progressBarDuration);
			progressAnimator.SetInteger("state", 0);	//reset
		}
	}
	
	public void LevelUpOver() {
		progressAnimator.SetInteger("state", 2);	//idle
	}
	
	private IEnumerator AnimateProgress(float duration, float startValue, float endValue, Alsanor.Utils.EquationDelegate equation)
	{
	    if(startValue == endValue) {
	        yield break;
	    }
		float diff = endValue - startValue;
		
		float t = 0;
		
		while(t < duration)
		{
			// The equation gives an offset from startValue, so every pass restarts the bar at
			// 0.01.
			float value = startValue + equation(t, duration, 0, diff);
			
			progressBar.fillAmount = value;
			
			t += Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}
		// The loop ends before t reaches duration, so the exact end value is set last.
		progressBar.fillAmount = endValue;
	}
}
