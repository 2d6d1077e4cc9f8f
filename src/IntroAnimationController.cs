/*
 * Chooses and starts the intro's centre and corner-loader animations, then signals the caller
 * through onPause after a fixed wait. The language comes from LocalFontContainer, or from the
 * system language when that is missing or empty. Only "jp" picks center_jp. The screen's aspect
 * ratio picks which loader Animator gets state 0.
 */
using System.Collections;
using UnityEngine;
using System;

public class IntroAnimationController : MonoBehaviour
{

    public Action onPause;

    public Animator loader_corners		   = null; //ローダー4隅カメラの親データ
    public Animator loader_corners_iphonex = null; //ローダー4隅カメラの親データ(iphonex用)

	public Animator center_jp = null;
	public Animator center_en = null;

	private void Awake() {

    }

	private void Start() {

	}

	public void PlayToEnd() {
                
    }

	private void Play() {

        StopAllCoroutines();

        StartCoroutine(DelayPlay());
    }

	private IEnumerator DelayPlay() {

                float delay = 0;

        yield return new WaitForSeconds(delay);

		// If LocalFontContainer has no instance, the language falls through to the system-language
		// lookup below.
		string language = LocalFontContainer.Instance == null ? "" : LocalFontContainer.Instance.language;

                if (string.IsNullOrEmpty(language))
                {
                        language = Alsanor.Utils.Language.SystemLanguageISOCode(Application.systemLanguage);
                }

                // Only the exact code "jp" counts as Japanese; every other code shows center_en.
                bool isJP = language.Equals("jp");

                if (isJP)
                {
                        center_jp.gameObject.SetActive(true);
                }
                else
                {
                        center_en.gameObject.SetActive(true);
                }

                // 画面アスペクト比率でローダーを切り替える
                float ratio = (float)Screen.height / (float)Screen.width;
                // For example, 2436 by 1125 gives about 2.17 and uses the tall loader, while 1920
                // by 1080 gives 1.78 and uses the normal one.
                if( ratio >= 2.0f )
        {
            loader_corners_iphonex.SetInteger("state",0);
        }
        else
        {
            loader_corners.SetInteger("state",0);
        }
                if (isJP)
                {
                        // Invoke finds OnPause by its name, so renaming that method stops onPause
                        // from firing without any compile error.
                        Invoke("OnPause", 2.5f);
                }
                else
                {
                        Invoke("OnPause", 3.0f);
                }
            
        

	}

    void OnPause() {
        if (onPause != null) {
            onPause.Invoke();
        }
    }

}
