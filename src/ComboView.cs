/*
 * Shows the combo counter. A positive count updates the label, lights the matching mini indicator
 * and flashes the number for 0.8 s. A count of -1 sends all indicators to state 2 after a second,
 * and 0 does nothing.
 */
using System.Collections;
using UnityEngine;

public class ComboView : MonoBehaviour
{
	public Animator[] miniAnimators;

	public Animator comboNumAnimator;
	public UILabel comboNumLabel;

	private Coroutine hideNumRoutine;

	public void SetComboNum (int num)
	{
		if (num == 0) {
			return;
		}

		if (num == -1) {
			StartCoroutine (DelayHideMini ());
		} else {
			comboNumLabel.text = num + " combo";

			// A count of 3 lights miniAnimators[2]; counts above the array length skip this step.
			if (num <= miniAnimators.Length) {
				miniAnimators [num - 1].SetInteger ("state", 1);
			}
			comboNumAnimator.SetInteger ("state", 1);

			if (hideNumRoutine != null) {
				StopCoroutine (hideNumRoutine);
			}
			hideNumRoutine = StartCoroutine (DelayHideNum ());
		}
	}

	IEnumerator DelayHideMini ()
	{
		yield return new WaitForSeconds (1f);
		ResetMini();
	}
	
	IEnumerator DelayHideNum ()
	{
		yield return new WaitForSeconds (0.8f);
		comboNumAnimator.SetInteger ("state", 0);
	}

	void ResetMini()
	{
		for (int n = 0; n < miniAnimators.Length; n++) {
			miniAnimators [n].SetInteger ("state", 2);
		}
	}

}
