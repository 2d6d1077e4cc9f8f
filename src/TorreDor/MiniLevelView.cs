/*
 * NGUI view for the mini-level screen, filled in by the mediator through SetLevelsProgress,
 * SetStartBtnState, RefreshSkill, SetLabels, RefreshMiniAniState and RefreshShowAvatar, then shown
 * with OnShow. The rescue animation loaded for a mini can be a GAF clip or a Spine skeleton, and
 * currentMC or spineMC holds whichever one was found. Button handlers raise the view's events,
 * mostly after a short delay and behind LockUI. Spawned children are destroyed after a delay so
 * the hide animation can play first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GAF;
using GAF.Core;
using Spine.Unity;

namespace TorreDor
{
	public class MiniLevelView : WireableView, IMiniLevelView
	{
		public UIButton startBtn;
		public UIButton avatarBtn;

		public MiniCharItem[] progressitems;
		public UILabel subTitle;

		public UILabel mini_start_skill;
		public UILabel mini_end_skill;

		public GameObject avatarShowContainer;
		public GameObject mc_container;

		public GameObject gotMini;
		public GameObject notGotMini;
		public UISprite nakedSkill;
		public UISprite miniSkill1;
		public UISprite miniSkill2;
		/// <summary>
		/// Set when the rescue prefab has a GAFMovieClip; spineMC is filled only when it does not.
		/// </summary>
		GAFMovieClip currentMC = null;
		SkeletonAnimation spineMC = null;

		public event System.Action onCancel;
		public event System.Action onStartMiniGame;
		public event System.Action onAvatar;
		public event System.Action<int> onClickMiniChar;

		/// <summary>
		/// The Hide trigger and the onCancel event happen at once, while the spawned children are
		/// destroyed 0.4 s later.
		/// </summary>
		public void OnCancel ()
		{
			TriggerAnimation ("Hide");

			if (currentMC != null) {
				currentMC.on_stop_play -= LockReplay;
				currentMC.on_stop_play -= UnlockReplay;

			}
			if (spineMC != null) {
				spineMC = null;
			}
			onCancel ();
			Loom.QueueOnMainThread (() => {
				// Unity's overloaded equality reports a destroyed view as null, which stops the
				// queued callback from touching destroyed containers.
				if (this == null)
					return;
				DestroyAllGAF ();

				NGUITools.DestroyChildren (mc_container.transform);
				NGUITools.DestroyChildren (avatarShowContainer.transform);

			}, 0.4f);

		}

		public void OnEsc ()
		{
			OnCancel ();
		}

		/// <summary>
		/// Reads states by slot index, so states needs at least as many entries as progressitems;
		/// the mediator builds three.
		/// </summary>
		public void SetLevelsProgress (List<int> states)
		{
			for (int i = 0; i < progressitems.Length; i++) {
				progressitems [i].SetState (states [i]);
			}
		}

		/// <summary>
		/// The start and avatar buttons are mutually exclusive.
		/// </summary>
		public void SetStartBtnState (bool value)
		{
			startBtn.gameObject.SetActive (value);
			avatarBtn.gameObject.SetActive (!value);
		}

		public void RefreshSkill (ISkill nakedSkill, ISkill miniSkill, bool isGotMini)
		{
			if (isGotMini) {
				gotMini.SetActive (true);
				notGotMini.SetActive (false);
			} else {
				gotMini.SetActive (false);
				notGotMini.SetActive (true);
			}
			this.nakedSkill.spriteName = nakedSkill.icon;
			this.miniSkill1.spriteName = miniSkill.icon;
			this.miniSkill2.spriteName = miniSkill.icon;

		}

		/// <summary>
		/// Clears the container, then reparents the new instance and restores its prefab local
		/// position and scale. It waits two end-of-frame steps before choosing "unlock" for a
		/// positive state and "lock" otherwise.
		/// </summary>
		IEnumerator RefreshMiniStartCoroutine (int miniID, int state)
		{
			NGUITools.DestroyChildren (mc_container.transform);
			GameObject mcGO = GetMiniMCByID (miniID, state);
			Vector3 localPos = mcGO.transform.localPosition;
			Vector3 localScale = mcGO.transform.localScale;
			mcGO.transform.SetParent (mc_container.transform);
			mcGO.transform.localPosition = localPos;
			mcGO.transform.localScale = localScale;
			mcGO.gameObject.SetActive (true);
			currentMC = mcGO.GetComponent<GAFMovieClip> ();
			if (currentMC == null) {
				spineMC = mcGO.GetComponent<SkeletonAnimation> ();
			}
			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
			string sequence = "lock";

			if (currentMC != null) {
				if (state > 0) {
					sequence = "unlock";

					// Removing before adding keeps a repeated refresh from registering the replay
					// handler twice.
					currentMC.on_stop_play -= UnlockReplay;
					currentMC.on_stop_play += UnlockReplay;
				} else {
					currentMC.on_stop_play -= LockReplay;
					currentMC.on_stop_play += LockReplay;
				}
				currentMC.setSequence (sequence, true);
			} else {
				if (state > 0)
				{
					sequence = "unlock";
				}

				// The Spine track is cleared, then the chosen sequence is set to loop.
				spineMC.state.ClearTrack(0);
				spineMC.state.SetAnimation (0, sequence, true);

			}
		}

		public void RefreshMiniAniState (int miniID, int state)
		{
			StartCoroutine (RefreshMiniStartCoroutine(miniID, state));
		}

		/// <summary>
		/// On stop, the lock clip restarts from frame 1, while UnlockReplay replays only the last
		/// 30 frames; a 120-frame clip resumes at frame 90.
		/// </summary>
		void LockReplay (GAFInternal.Core.IGAFMovieClip mc_param)
		{
			currentMC.gotoAndPlay (1);
		}

		void UnlockReplay (GAFInternal.Core.IGAFMovieClip mc_param)
		{
			uint frame = currentMC.getFramesCount ();
			currentMC.gotoAndPlay (frame - 30);
		}

		GameObject GetMiniMCByID (int miniID, int state)
		{
			
			// The prefab path is "Prefabs/Avatar/Mini/" plus the mini ID and "_rescue". Spine
			// instances start with skeleton alpha 0.
			GameObject miniAvatar = UnityEngine.Object.Instantiate (calmefen.ResourcesEx.LoadResourcesOrLocal ("Prefabs/Avatar/Mini/" + miniID + "_rescue") as GameObject);
			SkeletonAnimation spineMc = miniAvatar.GetComponent<SkeletonAnimation> ();
			if (spineMc != null) {
				spineMc.skeleton.A = 0.0f;
			}
			return miniAvatar;
		}

		public void SetLabels (string subTitle, string miniReward)
		{
			this.subTitle.text = subTitle;
			// Both reward labels get the same text.
			this.mini_start_skill.text = miniReward;
			this.mini_end_skill.text = miniReward;
		}

		public void OnShow ()
		{
			TriggerAnimation ("Show");
		}

		public void RefreshShowAvatar (ICharacterInfo avatar, IAvatarAnimation animationt )
		{
			NGUITools.DestroyChildren (avatarShowContainer.transform);

			AddAvatarTo (avatar.id, animationt, avatarShowContainer.transform, new Vector3 (1, 1, 1));

		}

		/// <summary>
		/// The avatar prefab needs a FrameAnimation component. Its layers come from the animation
		/// with an empty item list, and the instance is placed at the parent's origin with the
		/// given scale.
		/// </summary>
		void AddAvatarTo (int avatarID, IAvatarAnimation animation, Transform parent, Vector3 scale)
		{
			GameObject avatarGo = GetAvatarByID (avatarID);
			FrameAnimation frame = avatarGo.GetComponent<FrameAnimation> ();

			Dictionary<int, IAnimationLayer> layers = animation.GetFrameAnimation (new List<int> (), 0);
			frame.SetAnimationLayer (layers, 70, true);

			avatarGo.transform.SetParent (parent);
			avatarGo.transform.localPosition = Vector3.zero;
			avatarGo.transform.localScale = scale;
			avatarGo.gameObject.SetActive (true);
		}

		GameObject GetAvatarByID (int id)
		{
			return UnityEngine.Object.Instantiate (calmefen.ResourcesEx.LoadResourcesOrLocal ("Prefabs/Avatar/" + id.ToString ()) as GameObject);
		}


		/// <summary>
		/// LockUI rejects repeated presses within 0.4 s. The event fires after 0.2 s and the
		/// containers are cleared after 0.6 s.
		/// </summary>
		public void OnStartMiniGame ()
		{
			if (!LockUI (0.4f))
				return;
			Loom.QueueOnMainThread (() => {
				if (this == null)
					return;

				NGUITools.DestroyChildren (mc_container.transform);
				NGUITools.DestroyChildren (avatarShowContainer.transform);

			}, 0.6f);
			StartCoroutine (DelayInvoke (this.onStartMiniGame, 0.2f));
		}

		public void OnAvatar ()
		{
			if (!LockUI (0.4f))
				return;

			StartCoroutine (DelayInvoke (this.onAvatar, 0.2f));

		}


		public void DeleteGAF(GAFMovieClip mc)
		{
			if (mc != null) {
				UnityEngine.Object.DestroyImmediate (mc.gameObject);
				mc = null;
				Resources.UnloadUnusedAssets ();
			}
		}

		void DestroyAllGAF ()
		{
		}

		void OnDestroy ()
		{
			ResourcesReloadManager.RemoveAllGafMovies (gameObject);
		}

		/// <summary>
		/// Both triggers are reset first so a pending opposite trigger cannot fire after this one.
		/// </summary>
		void TriggerAnimation (string trigger)
		{
			Animator animator = transform.GetComponent<Animator> ();
			if (animator == null)
				return;
			animator.ResetTrigger ("Hide");
			animator.ResetTrigger ("Show");
			animator.SetTrigger (trigger);
		}
	}
}
