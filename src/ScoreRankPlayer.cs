/*
 * Fills a leaderboard row: SetHead shows a static head texture or, for avatar ids from 10000 up, a
 * Spine animated head under DynRoot; SetRank shows a crown for ranks up to 3, else the number.
 */
using UnityEngine;
using calmefen;

public class ScoreRankPlayer : MonoBehaviour
{
	public UI2DSprite remoteHead;
	public UITexture localHead;
	public UILabel nameLabel;
	public UILabel scoreLabel;
	public UILabel rankLabel;
	public UISprite rankCrown;
    public GameObject selfLabel;

	public Transform DynRoot;

	public void SetHead(string avatar, int sortorder)
	{
		// An empty, unparsable or zero avatar is treated as head 1, but the texture path below
		// still uses the avatar string itself.
		string head = avatar == "" ? "1" : avatar;
		int head_int;
		int.TryParse(head, out head_int);
		if (head_int == 0) head_int = 1;
		if (head_int < 10000) {
			// Clearing DynRoot removes any animated head left by an earlier call.
			NGUITools.DestroyChildren(this.DynRoot);
			localHead.mainTexture = ResourcesEx.LoadResourcesOrLocal<Texture>("mail_texture/head_"+ head);
		} else {
			localHead.mainTexture = null;
			NGUITools.DestroyChildren(this.DynRoot);
			// The part of the id past 10000 picks the prefab, so 10005 loads DHead_5.
			AddAvatarMaxTo(head_int % 10000, DynRoot, sortorder);
		}
		remoteHead.sprite2D = null;
		localHead.gameObject.SetActive(true);
		remoteHead.gameObject.SetActive(false);
	}

	void AddAvatarMaxTo(int head_id, Transform parent, int sortorder)
	{
		string path = "Prefabs/DHead/DHead_" + head_id;
		GameObject dynobj = Instantiate(ResourcesEx.LoadResourcesOrLocal (path) as GameObject);
		dynobj.transform.SetParent (parent);
		dynobj.transform.localPosition = Vector3.zero;
		dynobj.transform.localScale = Vector3.one;
		dynobj.gameObject.SetActive (true);
		dynobj.name = head_id.ToString();
		// A missing Spine or renderer component throws here; the error is only logged and the
		// spawned head stays.
		try {
			Spine.Unity.SkeletonAnimation anim = dynobj.GetComponent<Spine.Unity.SkeletonAnimation>();
			MeshRenderer renderer = dynobj.GetComponent<MeshRenderer>();
			renderer.sortingLayerName = "HUD";
			renderer.sortingOrder = sortorder;
			anim.state.SetAnimation(0, "icon_animation", true);
		} catch (System.Exception) {
			TorreDor.Log.Error ("DynHead spine animation " + path, "");
		}

	}

	public void SetRank(int rank)
	{
		if (rank > 3) {
			rankCrown.gameObject.SetActive (false);
			rankLabel.gameObject.SetActive (true);
			rankLabel.text = rank.ToString ();
		} else {
			rankCrown.gameObject.SetActive (true);
			rankLabel.gameObject.SetActive (false);
			// Rank 2 selects "stage_no2_icon".
			rankCrown.spriteName = "stage_no" + rank + "_icon";
		}
	}
}
