/*
 * Catches the first BounceBall that touches it, turns on the pot bottom and slides itself 29 units
 * down. It then sends GotGachaBall with the ball id to target, and Reset restores the starting
 * state.
 */
using UnityEngine;

public class GachaBallContainer : MonoBehaviour
{
	public GameObject target;
	public EdgeCollider2D gachaPotBottom;
	
	private int ballID = -1;
	private Vector3 originalPos;
	private Vector3 targetPos;
	private bool isGotBall = false;
	private GameObject bounceBall;
	private bool isInit;
	
	void Awake()
	{
		isInit = true;

		originalPos = transform.localPosition;			
		targetPos = new Vector3(originalPos.x,originalPos.y - 29,originalPos.z);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(isGotBall)
		{
			// Halving the remaining gap each frame, the 29-unit drop comes within 0.2 units after
			// eight frames.
			transform.localPosition = Vector3.Lerp(transform.localPosition,targetPos,0.5f);
			if(Mathf.Abs(transform.localPosition.y - targetPos.y) < 0.2f)
			{
				isGotBall = false;
				target.SendMessage("GotGachaBall", ballID);
			}
		}
	}
	
	void OnCollisionEnter2D(Collision2D coll)
	{
		if(!isGotBall)
		{
			BounceBall t = coll.gameObject.GetComponent<BounceBall>();
			if(t != null)
			{
				gachaPotBottom.gameObject.SetActive(true);
				isGotBall = true;
				bounceBall = t.gameObject;
				ballID = 0;
			}
		}
	}
	
	public void Reset()
	{
		// Before Awake the start position hasn't been captured, so Reset does nothing.
		if(!isInit)
		{
			return;
		}
		transform.localPosition = originalPos;
		isGotBall = false;
		ballID = -1;
		if(bounceBall != null)
		{
			bounceBall.transform.localPosition = Vector3.zero;
		}
	}
}
