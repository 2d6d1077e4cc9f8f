/*
 * Turns off the linked Animator when OnDisableAnimator is called.
 */
using UnityEngine;

public class DisableAnimator : MonoBehaviour {

	public Animator animator;	
	
	public void OnDisableAnimator(){
		animator.enabled = false;	
	}
}
