/*
 * Waits until a Spine skeleton has its animation state, then plays a language-specific logo once.
 * It also plays "start_one" on the main skeleton and queues "start_loop" after it. An End event on
 * the main skeleton's state raises onPause once. PlayToEnd later reveals the start button.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;
using Spine;
using System;

public class IntroAnimationController_Spine : MonoBehaviour
{


    public Action onPause;

	public SkeletonAnimation logoAnimation;
	public SkeletonAnimation spineAnim;
	public GameObject startBtn = null;

	private void Start() {

		StartCoroutine(Play());

	}

	public void PlayToEnd()
	{
		startBtn.SetActive(true);
	}

    void OnPause(Spine.AnimationState state, int trackIndex) {
        // Unsubscribing first means later End events on this state never call onPause again.
        state.End -= OnPause;
        if (onPause != null) {
            onPause.Invoke();
        }
    }

    private IEnumerator Play() {

        while(spineAnim.state == null || logoAnimation.state == null)
        {
            yield return null;
        }

        logoAnimation.state.SetAnimation( 0, GetLogoAnimaName() , false );

		var e = spineAnim.state.SetAnimation( 0, "start_one", false );
		// The entry's EndTime becomes the delay for queuing "start_loop" behind "start_one" on
		// track 0.
		float delay = e.EndTime;
		spineAnim.state.End += OnPause;
		spineAnim.state.AddAnimation( 0 , "start_loop" , true , delay );

	}

	private string GetLogoAnimaName()
	{

		string animaName = "";

		string language = "english";

		// A saved "language" preference wins; otherwise a Japanese system language maps to
		// "japaness".
		if (PlayerPrefs.HasKey("language")) 
		{
			language = PlayerPrefs.GetString("language", "english");
		}
		else 
		{
			if (Application.systemLanguage == SystemLanguage.Japanese) 
			{
				language = "japaness";
			}
			else
			{
				language = "english";
			}
		}

        // Both the saved code "jp" and the fallback "japaness" select the Japanese logo.
        if (language == "jp" || language == "japaness")
        {
			animaName = "start_logo_one_jp";
		}
		else
		{
			animaName = "start_logo_one_en";
		}

		return animaName;
	}

}
