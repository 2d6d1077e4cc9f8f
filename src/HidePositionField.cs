/*
 * Removes any UISprite on this object as soon as it wakes.
 */
using UnityEngine;

public class HidePositionField : MonoBehaviour
{
	// Use this for initialization
	void Awake () {
		var hideSprite = GetComponent<UISprite>();
		if (hideSprite != null) {
			Destroy(hideSprite);
		}
	}
}
