/*
 * Holds one banner choice: selection mark, background and banner ID.
 */
using UnityEngine;

public class BannerSettingItem : MonoBehaviour
{
	public GameObject selectedFlag;
	public UITexture bg;
	public string bannerID = "0";
}
