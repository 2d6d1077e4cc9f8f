/*
 * Gives the same press feedback as the plain button, but uses the "DefaultButton_Bigger" clip, a
 * fixed neutral-button sound and a resting x and y scale of 1.57 instead of 1.
 */
using UnityEngine;

namespace TorreDor
{
	public class DefaultButton_Bigger : MonoBehaviour {
		public static IAudioService audioService = null;
		/// <summary>
		/// Unlike the plain button, this has no active-in-hierarchy check; only press-down (isDown
		/// true) triggers anything, and release is ignored.
		/// </summary>
		void OnPress(bool isDown)
		{
			if (isDown) {
				GetComponent<Animation> () ["DefaultButton_Bigger"].speed = 1f;
				GetComponent<Animation> () ["DefaultButton_Bigger"].time = 0;
				GetComponent<Animation> ().wrapMode = WrapMode.Once;
				GetComponent<Animation> ().Play ("DefaultButton_Bigger");
				if (audioService != null) {
					audioService.Play (TorreDor.AudioId.NeutralButtonReal, true);
				}
			}
		}

		void OnEnable() {
			if(GetComponent <Animation>()["DefaultButton_Bigger"] != null)
			{
				GetComponent <Animation>().Stop("DefaultButton_Bigger");
			}
			// Only x and y are reset; z keeps its current value.
			Vector3 thisPos = transform.localScale;
			thisPos.x = 1.57f;
			thisPos.y = 1.57f;
			transform.localScale = thisPos;
		}

		void OnDisable() {
			if(GetComponent <Animation>()["DefaultButton_Bigger"] != null)
			{
				GetComponent <Animation>().Stop("DefaultButton_Bigger");
			}
			Vector3 thisPos = transform.localScale;
			thisPos.x = 1.57f;
			thisPos.y = 1.57f;
			transform.localScale = thisPos;
		}




	}
}
