/*
 * Shows a star count by naming the cushion sprite after it and moving the avatar to that count's
 * height.
 */
using UnityEngine;

public class NewYearAvatar : MonoBehaviour {

	public int[] y_level;
	public UISprite avatarSprite;
    public UISprite cushion;

	public void SetStars(int num)
    {
        cushion.spriteName = num.ToString();
		Vector3 v = avatarSprite.transform.localPosition;
		avatarSprite.transform.localPosition = new Vector3(v.x, y_level[num], v.z);
	}
}
