/*
 * Holds references to the sprites, label and texture of one check-in slot for other code to set.
 */
using UnityEngine;

public class CheckInFrame : MonoBehaviour {

	public UISprite frontSprite;
	public UILabel numLabel;
	public UISprite iconSprite;
	public UISprite clearAnimSprite;
	public UITexture headTexture;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
