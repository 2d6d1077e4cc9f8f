/*
 * Victory panel for a mini level. SetStars must set star_num before Refresh, because Refresh
 * builds the Spine celebration avatar from it and leaves it paused. ShowPanel fades the panel in,
 * then after 0.2 s starts the clapping GAF clips (three or more stars only) and unpauses the
 * avatar after spine_delay_time. Buttons raise their events after a one-second delay, and Remove
 * hides everything and destroys the spawned avatar.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GAF;
using GAF.Core;
using Spine.Unity;

namespace TorreDor
{
	public class MiniVictoryView : WireableView, IMiniVictoryView
	{
		private readonly int playAnimationId = Animator.StringToHash ("Play");

		private const string starFlightAnimation = "StarFlight";
		private const string starOnAnimation = "StarOn";

		public event Action onNext;
		public event Action onRetry;
		public event Action onQuit;
		public event Action onScreenShot;
		public event Action playVictorySound;
		public event Action<int> playStarAudio;

		public event Action onMiniQuit;

		public GameObject spark;

		/// <summary>
		/// These properties can be set from outside but read only inside the view.
		/// </summary>
		public string objectivesDescriptionText { private get; set; }

		public IList<ObjectiveProgress> progress { private get; set; }

		public string titleText{ private get; set; }

		public string awardTitleText{ private get; set; }

		public int currentFightAvatar { get; set; }

		private SkeletonAnimation currentVictorySumikko;

		public GAFMovieClip paishouMC;
		public GAFMovieClip piaodaiMC;

		public GameObject panelNode;
		public ObjectiveCollectionView objectivesRoot;
		public MiniCharItem[] progressitems;
		public GameObject victorySumikkoContainer;
		private int star_num = 0;

		public CurveLabel title;

		[UnityEngine.SerializeField]
		public float timeBeforeStart = 0.5f;

		[UnityEngine.SerializeField]
		private float timeBeforeShake = 0.21666667f;

		[UnityEngine.SerializeField]
		public float timeBeforeNextStar = 0.25f;

		private bool _inTransition;
		public float spine_delay_time;
		public float paishou_delay_time;
		private TweenAlpha taPanel;

		void Awake ()
		{
			panelNode.SetActive (false);
		}

		public void OnEsc ()
		{
			OnClose ();
		}

		public override void Refresh ()
		{
			gameObject.SetActive (true);
			UnlockUI ();

			panelNode.SetActive (false);
			InitVictorySumikko ();
			StartCoroutine (ShowPanel ());

			base.Refresh ();
		}

		void InitVictorySumikko ()
		{
			// Integer division rounds the avatar ID down to its thousand, so 2034 becomes 2000 and
			// loads "clear_2000".
			int avatar1000type = currentFightAvatar / 1000 * 1000;
			currentVictorySumikko = AddVictoryAvatar(avatar1000type);
			currentVictorySumikko.state.ClearTrack(0);

			// Plays "star{n}_all" once and queues "star{n}_loop" at that entry's end time.
			// TimeScale 0 keeps both paused until PlaySumikkoAnimation sets it to 1.
			var entry = currentVictorySumikko.state.SetAnimation(0, "star" + star_num + "_all", false);
			currentVictorySumikko.state.AddAnimation(0, "star" + star_num + "_loop", true, entry.EndTime);
			currentVictorySumikko.state.TimeScale = 0;
		}

		SkeletonAnimation AddVictoryAvatar(int avatarType) {
			GameObject victorySumikko = UnityEngine.Object.Instantiate(calmefen.ResourcesEx.LoadResourcesOrLocal("Prefabs/UI/NGUI/VictoryScreen/clear_" + avatarType) as GameObject);
			victorySumikko.transform.SetParent(victorySumikkoContainer.transform);
			victorySumikko.transform.localScale = new Vector3(100, 100, 1);
			victorySumikko.transform.localPosition = new Vector3(0, 150, 0);
			victorySumikko.gameObject.SetActive (true);

			return victorySumikko.GetComponent<SkeletonAnimation> ();
		}


		IEnumerator ShowPanel ()
		{
			// Resetting the flag on every show lets Next and Retry work again after a previous
			// transition.
			_inTransition = false;
			title.SetText(titleText);

			if(taPanel == null)
			{
				taPanel = panelNode.gameObject.GetComponent<TweenAlpha>();
			}
			panelNode.SetActive(true);
			// Rewinding before Play restarts the fade on every show.
			taPanel.ResetToBeginning();
			taPanel.Play();

			yield return new WaitForSeconds (0.2f);
			StartCoroutine (PlayPaishouAni ());
			StartCoroutine (PlaySumikkoAnimation());
		}

		public override void Remove ()
		{
			panelNode.SetActive(false);

			paishouMC.gotoAndStop(1);
			paishouMC.gameObject.SetActive(false);
			piaodaiMC.gotoAndStop(1);
			piaodaiMC.gameObject.SetActive(false);

			if (currentVictorySumikko != null) {
				currentVictorySumikko.gameObject.SetActive (false);
				currentVictorySumikko = null;
			}
			spark.gameObject.SetActive (false);
			NGUITools.DestroyChildren (victorySumikkoContainer.transform);
		}

		IEnumerator PlaySumikkoAnimation(){
			yield return new WaitForSeconds (spine_delay_time);
			// Remove clears currentVictorySumikko, so a panel removed during the delay does not
			// resume a destroyed avatar.
			if (currentVictorySumikko == null)
				yield break;
			// The spark appears only for three or more stars.
			if (star_num > 2) {
				spark.gameObject.SetActive (true);
			}
			currentVictorySumikko.state.TimeScale = 1;
		}
			
			
		IEnumerator PlayPaishouAni ()
		{

			if (star_num < 3)
				yield break;
			
			paishouMC.gameObject.SetActive (true);
			piaodaiMC.gameObject.SetActive (true);

			yield return new WaitForEndOfFrame ();

			paishouMC.gotoAndPlay (1);
			piaodaiMC.gotoAndPlay (1);

			// The applause plays 1.4 s after the clips start.
			yield return new WaitForSeconds (1.4f);

			DefaultButton.audioService.Play( AudioId.ResultApplause,  true);

		}

		public void OnNext ()
		{
			// The first Next or Retry press wins, and later presses are ignored until Refresh
			// resets _inTransition. Screenshot and Close have no such guard.
			if (!_inTransition && onNext != null) {
				_inTransition = true;
				StartCoroutine(CallDelayed(onNext));
			}
		}

		public void SetAward (int coin, int coinEx, int energy, int avatarID)
		{
		}

		public void OnRetry ()
		{
			if (!_inTransition && onRetry != null) {
				_inTransition = true;
				StartCoroutine (CallDelayed(onRetry));
			}
		}

		public void OnScreenShot ()
		{
			if (onScreenShot != null) {
				StartCoroutine (CallDelayed(onScreenShot));
			}
		}

		public void OnClose ()
		{
			if (onQuit != null) {
				StartCoroutine (CallDelayed(onQuit));
			}
		}

		private IEnumerator CallDelayed (Action action)
		{
			yield return new WaitForSeconds (1f);
			action ();
		}

		/// <summary>
		/// Only stores the count and fires playVictorySound; animate is not read.
		/// </summary>
		public void SetStars (int value, bool animate)
		{
			star_num = value;
			playVictorySound();
		}

		private IEnumerator DoAnimateStars (int value)
		{
			yield break;
		}

		public void SetHappinessScore (int happinessScore, string thousandsSeparator)
		{
		}

		public void SetScore (int value, string prefixText, string thousandsSeparator, bool animate, int stars)
		{
			if (animate) {
				// With the default timings and 3 stars, totalTime = 0.5 + (0.21666667 + 0.25) × 3
				// ≈ 1.9 s.
				float totalTime = timeBeforeStart + (timeBeforeShake + timeBeforeNextStar)*stars;
				StartCoroutine(DoAnimateScore(value, prefixText, thousandsSeparator, totalTime));
			} else {
				SetScore(value, prefixText, thousandsSeparator);
			}
		}

		private IEnumerator DoAnimateScore (int target, string prefixText, string thousandsSeparator, float totalTime)
		{
			float startTime = Time.time;
			int score = 0;
			while (score < target) {
				// The score grows linearly with elapsed time and is clamped at target. With a
				// target of 1000 and 1.9 s it reads 500 after 0.95 s, and a target of 0 or less
				// ends the loop at once.
				score = Math.Min(target, (int)(target * (Time.time - startTime)/totalTime));
				SetScore(score, prefixText, thousandsSeparator);
				yield return new WaitForEndOfFrame();
			}
		}

		private void SetScore (int value, string prefixText, string thousandsSeparator)
		{
		}

		public void SetRefillBadge (bool visible)
		{
		}

		public void SetShareButton (bool visible)
		{
		}

		public void OnMiniQuit ()
		{
			onMiniQuit ();
		}

		public void SetStr (String title_str, String desc)
		{
			// The title is stored as well, so the next ShowPanel writes the same text again.
			titleText = title_str;
			title.SetText(title_str);
		}


		public void InitIcons (IList<ObjectiveProgress> progress)
		{
			objectivesRoot.InitIcons (progress, false);
		}

		public void SetMiniLevelsProgress (List<int> states)
		{
			// Like MiniLevelView.SetLevelsProgress, states must cover every slot.
			for (int i = 0; i < progressitems.Length; i++) {
				progressitems [i].SetState (states [i]);
			}
		}

		public void SetLevelNum (int maxLevel, int currLevel, List<int> checkList)
		{
		}

		public void SetNextCorner (string pic, string desc, float progress)
		{
		}

		public void SetNextAvatar (string pic, string desc)
		{
		}


		void OnDestroy ()
		{
			ResourcesReloadManager.RemoveAllGafMovies (gameObject);
		}

	}
}
