/*
 * Runs the physics draw: GachaStart closes the bottom, stirs the balls through Update, opens the
 * bottom, knocks every ball downward and turns bouncing off. Balls need a Rigidbody2D from
 * UnFreeze before stirring or drawing, since those steps read it without a null check, and
 * ClearRigidBody removes the bodies again.
 */
using UnityEngine;
using System.Collections;

public class GachaMachine : MonoBehaviour
{
	public BounceBall[] balls;
	public GameObject bottomBlock;

	[HideInInspector]
	public bool isGachaing;
	[HideInInspector]
	public int getBallId = -1;
	
	private bool isInit;
	private bool isAddForce = false;
	
	void Awake()
	{
		isInit = true;
	}
	
	public void ClearRigidBody()
	{
		for(int i = 0;i < balls.Length;i++)
		{
			Rigidbody2D r = balls[i].transform.GetComponent<Rigidbody2D>();
			if(r != null)
				Destroy(r);
		}
	}

	/// <summary>
	/// Waits frame by frame until balls is assigned, then adds a body only to balls that don't have
	/// one.
	/// </summary>
	public IEnumerator UnFreeze()
	{
		while(balls == null)
		{
			yield return null;
		}
		for(int i = 0;i < balls.Length;i++)
		{
			Transform t = balls[i].transform;
			if(t.GetComponent<Rigidbody2D>() == null)
				t.gameObject.AddComponent<Rigidbody2D>();
		}
	}

	public void Reset()
	{
		if(!isInit)
		{
			return;
		}
		isGachaing = false;
		bottomBlock.SetActive(true);
	}
	
	private int[] _ids;
	public void Setup(int[] ids)
	{
		_ids = ids;
	}

	public IEnumerator GachaStart()
	{
		isGachaing = true;
		bottomBlock.SetActive(true);
		
		yield return new WaitForSeconds(0.2f);
		// The step coroutines run alongside this one, so these waits set the timing: stirring
		// starts at 0.2 s and stops at 3.2 s, the draw starts at 4.2 s and bouncing stops at 4.3
		// s. The downward impulse lands 0.3 s after the draw starts, after isGachaing is already
		// false.
		StartCoroutine(StartGacha());
		yield return new WaitForSeconds(3f);
		StartCoroutine(StopGacha());
		
		yield return new WaitForSeconds(1f);
		
		StartCoroutine(DrawGacha());
		yield return new WaitForSeconds(0.1f);
		
		StartCoroutine(StopBounce());
		isGachaing = false;
	}
	
	private IEnumerator StartGacha()
	{
		isAddForce = true;
		yield return null;
	}
	
	private IEnumerator StopGacha()
	{
		isAddForce = false;
		yield return null;
	}
	
	private IEnumerator DrawGacha()
	{
		bottomBlock.SetActive(false);
		
		yield return new WaitForSeconds(0.3f);
		
		for(int i = 0;i < balls.Length;i++)
		{
			balls[i].gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(0,-1),ForceMode2D.Impulse);
		}
		yield return null;
	}
	
	private IEnumerator StopBounce()
	{
		for(int i = 0;i < balls.Length;i++)
		{
			balls[i].gameObject.GetComponent<BounceBall>().isBounce = false;
		}
		
		yield return null;
	}
	
	void Update ()
	{	
		if(isAddForce)
		{
			AddForce();
		}
	}
	public void AddForce()
	{
		for(int i = 0;i < balls.Length;i++)
		{
			GameObject ballObj = balls[i].gameObject;
			var rigidbody2D = ballObj.GetComponent<Rigidbody2D>();
			Vector2 center = new Vector2(ballObj.transform.localPosition.x,ballObj.transform.localPosition.y);
			float xForceRate = Random.Range(0.01f,0.1f);
			float yForceRate = Random.Range(0.01f,0.1f);
			
			// The force is the position turned a quarter turn, so balls circle the local origin: a
			// ball at (10, 0) is pushed along +y.
			rigidbody2D.AddForce(new Vector2(-center.y * yForceRate,center.x * xForceRate));
		}
	}
}
