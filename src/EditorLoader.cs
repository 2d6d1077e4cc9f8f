/*
 * Adds the Loading scene on top of the current one and keeps removing any IntroAnimation-tagged
 * object.
 */
using UnityEngine;
using System.Collections;

public class EditorLoader : MonoBehaviour {
	public static bool isActive;
	void Awake(){
		isActive = true;
	}
	void Start(){
		Application.LoadLevelAdditive("Loading");
		StartCoroutine(CheckAndDelete());
	}


	IEnumerator CheckAndDelete(){
		// Ten-second waits over 100 rounds cover about 1000 seconds.
		for (int count = 0; count < 100; count++) {
			yield return new WaitForSeconds(10f);
			

			GameObject introAnimation = GameObject.FindGameObjectWithTag("IntroAnimation");
			if (introAnimation!=null){
				Destroy(introAnimation);
			}
		}
	}
}
