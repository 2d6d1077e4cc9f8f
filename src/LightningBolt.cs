/*
 * Stretches a beam sprite from its origin toward a target offset, then removes itself.
 * SetTargetPos aims the sprite and restarts its growth, Update eases the sprite's scale over
 * duration, and the coroutine started in Start waits a few frames plus duration before destroying
 * the object.
 */
using System.Collections;
using Alsanor.Utils;
using UnityEngine;

public class LightningBolt : MonoBehaviour {
	private float tween= 0;
	public	Transform rainbow_tile;
	public float duration;

	private float startScale;
	private float endScale;
	
	private float time;
	public void SetTargetPos(Vector3 targetPos){
		time = 0;
		startScale = 0.05f;
		
		rainbow_tile.rotation = Quaternion.FromToRotation(Vector3.up, targetPos);
		rainbow_tile.localScale = new Vector3(4, startScale, 1f);
		// The final y scale is half the offset's length: an offset of length 6 gives endScale 3,
		// so the y scale grows by 2.95 from 0.05.
		endScale = targetPos.magnitude/2;
	}
	
	public void Start(){
		StartCoroutine(Timing());
	}
	IEnumerator Timing(){
		while(tween<1){
			tween += 0.2f;
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(duration);
		while (tween>0){
			tween -= 0.2f;
			yield return new WaitForEndOfFrame();
		}
		AutoDestroy();
        yield return null;
    }
    private void Update(){
		if ((rainbow_tile != null) && (time < duration)){
			float yScale = startScale + Equations.QuadEaseInOut(time, duration, 0f, endScale - startScale);
			float xScale = 2f + Equations.QuadEaseInOut(time, duration, 0f, 2f);
			rainbow_tile.localScale = new Vector3(xScale, yScale, 1f);
			time += Time.deltaTime;
		}
	}
	void AutoDestroy(){
		Destroy(gameObject);
	}
}
