/*
 * Fades the splash logo in and holds it, then loads the Loading scene additively. The object
 * survives scene changes so it can fade out once LoadingHandler calls FadeOut. fadeState carries
 * the shared state: Update animates the alpha, and the coroutine waits until the fade-in reaches
 * the hold state. After the fade-out finishes, the object destroys itself.
 */
using UnityEngine;
using System.Collections;

public class SplashLoading : MonoBehaviour
{
	AsyncOperation async;

	public UITexture logo;

	public float fadeInSpeed = 10;
	public float fadeOutSpeed = 5;
	int fadeState = 0;	//0 fade in, 1 hold, 2 fade out

	void Awake()
	{
		GameObject.DontDestroyOnLoad(this.transform.gameObject);
	}

	void Start () 
	{
		StartCoroutine("LoadLoadingScene");
	}

    IEnumerator LoadLoadingScene()
    {
		// wait for fade in
		while(fadeState != 1)
		{
			yield return null;
		}

        yield return new WaitForSeconds(0.5f);

		async = Application.LoadLevelAdditiveAsync("Loading");
		async.allowSceneActivation = false;

        // While scene activation is held back, Unity reports progress only up to 0.9, so this loop
        // waits for the load itself to finish.
        while (async.progress < 0.9f)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        async.allowSceneActivation = true;
    }

	public void FadeOut()
	{
		fadeState = 2;
	}

	void Update() {
		if(fadeState == 0) {
			Color c = this.logo.color;
			
			// Each frame the alpha moves part of the way toward the target, and the step uses the
			// fixed timestep rather than the frame time. Once alpha is within 0.1 of the target,
			// it snaps there.
			c.a = Mathf.Lerp(c.a, 1.0f, Time.fixedDeltaTime * this.fadeInSpeed);
			this.logo.color = c;

			if(Mathf.Abs(c.a - 1) < 0.1) {
				c = this.logo.color;

				c.a = 1;
				this.logo.color = c;

				fadeState = 1;
			}
		} else if(fadeState == 2) {
			Color c = this.logo.color;
			
			c.a = Mathf.Lerp(c.a, 0.0f, Time.fixedDeltaTime * this.fadeOutSpeed);
			this.logo.color = c;

			if(Mathf.Abs(c.a - 0) < 0.1) {

				fadeState = 1;
				c.a = 0;
				this.logo.color = c;

				GameObject.Destroy(this.transform.gameObject);
			}
		}	
	}
}
