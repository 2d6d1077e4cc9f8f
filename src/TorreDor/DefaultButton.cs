/*
 * Gives a button press feedback. On press-down it restarts the "DefaultButton" animation clip from
 * time 0 and plays a click sound through a shared audio service. On enable or disable it stops
 * that clip and resets the x and y scale to 1.
 */
using UnityEngine;

namespace TorreDor
{
	public class DefaultButton : MonoBehaviour {
		/// <summary>
		/// Static and shared by every button, so the sound is skipped until something assigns it.
		/// </summary>
		public static IAudioService audioService = null;
		public TorreDor.AudioId audioID = TorreDor.AudioId.NeutralButtonReal;
		void OnPress(bool isDown)
		{
			if (!gameObject.activeInHierarchy) {
				return;
			}
			if (isDown) {
				GetComponent<Animation> () ["DefaultButton"].speed = 1f;
				GetComponent<Animation> () ["DefaultButton"].time = 0;
				GetComponent<Animation> ().wrapMode = WrapMode.Once;
				GetComponent<Animation> ().Play ("DefaultButton");
				if (audioService != null) {
					audioService.Play (audioID, true);
				}
			}
		}

		void OnEnable() {
			if(GetComponent <Animation>()["DefaultButton"] != null)
			{
				GetComponent <Animation>().Stop("DefaultButton");
			}
			Vector3 thisPos = transform.localScale;
			thisPos.x = 1;
			thisPos.y = 1;
			transform.localScale = thisPos;
		}

		void OnDisable() {
			if(GetComponent <Animation>()["DefaultButton"] != null)
			{
				GetComponent <Animation>().Stop("DefaultButton");
			}
			Vector3 thisPos = transform.localScale;
			thisPos.x = 1;
			thisPos.y = 1;
			transform.localScale = thisPos;
		}
	}
}
