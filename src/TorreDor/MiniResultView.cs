/*
 * Result view that shows a mini's icon, name and description. Its cancel and avatar buttons lock
 * the UI for 0.4 s, then after 0.2 s clear the avatar container and raise their event.
 */
using UnityEngine;
using System.Collections.Generic;
using GAF;
using Spine.Unity;


namespace TorreDor
{
	public class MiniResultView : WireableView, IMiniResultView
	{
		public GameObject avatarContainer;
		public event System.Action onCancel;

		public event System.Action onAvatar;
		public UILabel mini_name;
		public UILabel mini_desc;
		public UISprite mini_icon;

		public void AddAnimation(int avatarID, List<int> items, IAvatarAnimation ani)
		{
			
		}

		/// <summary>
		/// Path and name are joined directly, so path must end with its own separator.
		/// </summary>
		GameObject GetPrefab (string path, string prefabname)
		{
			return UnityEngine.Object.Instantiate (calmefen.ResourcesEx.LoadResourcesOrLocal (path + prefabname) as GameObject);
		}

		public void OnCancel ()
		{
			if (!LockUI (0.4f))
				return;
			StartCoroutine (DelayInvoke (delegate {
				NGUITools.DestroyChildren(avatarContainer.transform);
				onCancel ();
			}, 0.2f));
		}

		public void OnAvatar ()
		{
			if (!LockUI (0.4f))
				return;
			StartCoroutine (DelayInvoke (delegate {
				NGUITools.DestroyChildren(avatarContainer.transform);
				onAvatar ();
			}, 0.2f));
		}

		public void SetMiniData(string icon, string title, string desc)
		{
			mini_icon.spriteName = icon;
			mini_name.text = title;
			mini_desc.text  = desc;
		}

		/// <summary>
		/// Drops the GAF movies registered under this object when the view is destroyed.
		/// </summary>
		void OnDestroy ()
		{
			ResourcesReloadManager.RemoveAllGafMovies (gameObject);
		}
	}
}
