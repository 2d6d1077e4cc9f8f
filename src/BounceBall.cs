/*
 * While isBounce is set, every 2D collision pushes the other body with a random force of 0–9 on x
 * and 0–14 on y.
 */
using UnityEngine;

public class BounceBall : MonoBehaviour
{
	public bool isBounce = true;
	private static readonly System.Random random = new System.Random();
	void OnCollisionEnter2D(Collision2D coll)
	{	
		if(!isBounce)
		{
			return;
		}
		float x = (float)(random.Next(10));
		float y = (float)(random.Next(15));
		
		if(coll != null && coll.rigidbody != null)
		{
			coll.rigidbody.AddForce(new Vector2(x,y));
		}
	}
}
