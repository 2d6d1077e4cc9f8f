/*
 * Wraps one pet's Spine skeleton: it plays animations, switches skins, tracks a state name and
 * sets the draw order of its mesh. SetState drives the animation. The idle state starts a
 * coroutine that cycles idle clips, and any other state plays a looping clip named after the
 * state. The drag item on the parent reads and writes both the state and the sorting order.
 */
using System;
using System.Collections;
using Spine.Unity;
using UnityEngine;

public class CharacterBase : MonoBehaviour
{
	public float xSpeed;
	public float ySpeed;

	public Transform character;
	private float x;
	private float y;

	public SkeletonAnimation skeletonAnimatin;

	CharacterDragDropItem characterContainer;

	int count = 0;

	string currentAnimation = "";

	string currentState = "";

	Coroutine idleCoroutine;


	// Use this for initialization
	void Start ()
	{
		characterContainer = transform.parent.GetComponent<CharacterDragDropItem> ();
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public virtual void SetAnimation (string name, bool loop)
	{
		// Repeating the current name is ignored, so a clip is not restarted. The name is recorded
		// before the call, and a failing call is swallowed without restoring it.
		if (name == currentAnimation) {
			return;
		}
		currentAnimation = name;
		try {
			skeletonAnimatin.state.SetAnimation (0, name, loop);
			skeletonAnimatin.skeleton.SetSlotsToSetupPose ();
		} catch (Exception) {
			return;
		}

	}


	public virtual void SetState (string state)
	{
		currentState = state;
		//如果是idle，播放随机动作
		if (idleCoroutine != null) {
			StopCoroutine (idleCoroutine);
			idleCoroutine = null;
		}
		if (currentState == CharacterConstants.STATE_IDLE) {
			idleCoroutine = StartCoroutine (playRandomIdleAnimation ());
		} else {
			SetAnimation (state, true);
		}

	}


	public virtual void SetSkin (string skinName)
	{
		skeletonAnimatin.skeleton.SetSkin (skinName);
		skeletonAnimatin.skeleton.SetSlotsToSetupPose ();
	}

	public string GetSkin ()
	{
		return skeletonAnimatin.skeleton.Skin.Name;
	}

	IEnumerator playRandomIdleAnimation ()
	{
		GameObject characterContainer = transform.parent.gameObject;

		string[] idleAnimatin = { "stay", "play"};
	

		// Runs while the state stays idle, holding "stay" and then "play" for 1 to 3 whole seconds
		// each, because Random.Range with int bounds excludes the upper one. The state is
		// rechecked between the two clips.
		while (currentState == CharacterConstants.STATE_IDLE) {

			int randomIndex = 0;
			SetAnimation (idleAnimatin [randomIndex], true);

			yield return new WaitForSeconds (UnityEngine.Random.Range (1, 4));

			if (currentState != CharacterConstants.STATE_IDLE) {
				yield break;
			}

			SetAnimation (idleAnimatin [1], true);
			yield return new WaitForSeconds (UnityEngine.Random.Range (1, 4));
		}
	}

	public string GetState ()
	{
		return currentState;
	}

	public void SetSortingOrderInLay (int orderInLayer)
	{
		MeshRenderer renderer = this.GetComponent<MeshRenderer> ();
		if (renderer) {
			renderer.sortingOrder = orderInLayer;
		}
	}

	public int GetSortingOrderInLayer ()
	{

		MeshRenderer renderer = this.GetComponent<MeshRenderer> ();
		if (renderer) {
			return renderer.sortingOrder;
		}
		return 0;
	}



	//2D
	void FixedUpdate ()
	{
	}

	void OnTriggerEnter2D (Collider2D other)
	{
	}

	void OnTriggerStay2D (Collider2D other)
	{
	}

	void OnTriggerExit2D (Collider2D other)
	{
	}

}
