/*
 * Represents a mini-game node on the world map. It keeps lock and star values and turns taps into
 * animator states and calls on the parent WorldMapView_New. Start finds that view and the
 * enclosing WorldMapPath_New, reads the path's start level, and hands the node to the view's
 * OnRefreshMiniLevel. Two values decide what a tap does: preMiniLockState and the lock animator's
 * integer "state". An open lock passes the tap to the view. An activatable lock opens and shows
 * the mini level view two seconds later. Any other state plays a click animation and shows a star
 * tip built from the values cached by SetStarProgress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using calmefen;
using UnityEngine;

namespace TorreDor
{
	public class WorldMapMiniLevelView : MonoBehaviour
	{
		// 状态定义
		public const int CORNER_STATE_IDLE = 0;
		public const int CORNER_STATE_ACTIVATE = 1;
		public const int CORNER_STATE_OPEN = 2;
		public const int CORNER_STATE_CLICK = 3;
		public int miniID;

		// 当前玩家level
		public int currentLevel { get; set; }
		// 解锁mini游戏level
		public int unlockLevel { get; set; }

		public UILabel label;
		public UISprite[] progress;
		public UISprite[] progress_shadow;
		public Animator miniStateAnimator;
		public Animator preMiniLockAnimator;

		[HideInInspector] public WorldMapView_New worldMapView;
		public Transform tipParent;
		/// <summary>
		/// Starts at IDLE (0) and changes only in SetMiniLockState or when a tap opens the lock.
		/// OnMiniLevelClick branches on it, while OnPreMiniLevelClick reads the animator instead.
		/// </summary>
		private int preMiniLockState;
		[HideInInspector] public int currentState;
		[HideInInspector] public int worldMapStartLevel;
		[HideInInspector] public int requireStarNum; //需要的星星数量开启小游戏
		[HideInInspector] public int currentStarNum; //玩家当前的星星数量

		[HideInInspector] private string _currentStarCount;
		[HideInInspector] private string _totalStarCount;
		[HideInInspector] private float _starProgress;
		[HideInInspector] private int _totalstars;

		public Action<int, int, Action> payUnlock;
		public void Start()
		{
			worldMapView = GetComponentInParent<WorldMapView_New>();
			WorldMapPath_New pathNew = GetComponentInParent<WorldMapPath_New>();

			worldMapStartLevel = pathNew.startLevel;

			Refresh();
		}

		public void OnEnable()
		{
			// On the first enable worldMapView is still null because Unity runs OnEnable before
			// Start, so only later re-enables refresh here.
			if(worldMapView != null)
			{
				worldMapView.OnRefreshMiniLevel(this);
			}
		}

		public void Refresh()
		{
			// Removes any open tip before the view pushes fresh state into this node.
			HideTip();
			worldMapView.OnRefreshMiniLevel(this);
		}

		public void OnPreMiniLevelClick()
		{
			// The branch follows the animator's current value, not preMiniLockState, so the two
			// can disagree after DelayReset has written -1.
			int state = preMiniLockAnimator.GetInteger("state");
			DefaultButton.audioService.Play(AudioId.GachaStart, true);
			if (state == CORNER_STATE_ACTIVATE)
			{
				preMiniLockAnimator.SetInteger("state", CORNER_STATE_OPEN);
				preMiniLockState = CORNER_STATE_OPEN;
				worldMapView.OnMiniLockClick(miniID);
				// Invoke finds the method by its name string, so renaming OnDelayShowMiniLevelView
				// breaks this call without a compile error.
				Invoke("OnDelayShowMiniLevelView", 2);
			}
			else
			{
				preMiniLockAnimator.SetInteger("state", CORNER_STATE_CLICK);
				ShowTip();
				// After half a second DelayReset writes -1, a value no state constant uses, which
				// moves the animator out of the click state.
				Invoke("DelayReset", 0.5f);
			}
		}

		private void DelayReset()
		{
			preMiniLockAnimator.SetInteger("state", -1);
		}

		public void HideTip()
		{
			// Only the first child is removed. Destroy takes effect at the end of the frame, so
			// ShowTip called later in the same frame still sees a child and returns.
			if (this.tipParent != null && this.tipParent.childCount > 0)
			{
				UnityEngine.Object.Destroy(this.tipParent.GetChild(0).gameObject);
			}
		}

		private void ShowTip()
		{
			if (this.tipParent == null || tipParent.childCount != 0)
			{
				return;
			}
			// The tip is filled from the cached star values. If SetStarProgress has not run yet,
			// these are null strings and zeros.
			GameObject parent = UnityEngine.Object.Instantiate(calmefen.ResourcesEx.LoadResourcesOrLocal("Prefabs/UI/NGUI/WorldMap/Tip") as GameObject);
			MiniStarTip starTip = parent.GetComponent<MiniStarTip>();
			starTip.SetStarProgress(this._currentStarCount, this._totalStarCount, this._totalstars, this._starProgress);
			starTip.transform.SetParent(this.tipParent);
			parent.transform.localPosition = Vector3.zero;
			parent.transform.localScale = Vector3.one;
		}



		public void OnMiniLevelClick()
		{
			if (preMiniLockState == CORNER_STATE_OPEN)
			{
				worldMapView.OnMiniLevelClick(this);
			}
			else if (preMiniLockState == CORNER_STATE_ACTIVATE)
			{
				preMiniLockAnimator.SetInteger("state", CORNER_STATE_OPEN);
				preMiniLockState = CORNER_STATE_OPEN;
				worldMapView.OnMiniLockClick(miniID);
				Invoke("OnDelayShowMiniLevelView", 2);
			}
			else
			{
				preMiniLockAnimator.SetInteger("state", CORNER_STATE_CLICK);
				ShowTip();
				Invoke("DelayReset", 0.5f);
			}
		}

		private void OnDelayShowMiniLevelView()
		{
			worldMapView.OnDelayShowMiniLevelView(this);
		}



		//设置文本
		public void SetTxt(string txt)
		{
			if (label != null)
				label.text = txt;
		}


		public void SetMiniLockState(bool isUnlock)
		{
			// Being unlocked wins outright. Otherwise the star count and the player level must
			// both reach their thresholds: 12 of 10 stars at level 30 of 25 gives ACTIVATE. When
			// neither condition holds, nothing is written and the previous state stays.
			if (isUnlock || (currentStarNum >= requireStarNum && currentLevel >= unlockLevel))
			{
				//已解锁
				if (isUnlock)
				{
					preMiniLockState = CORNER_STATE_OPEN;
					preMiniLockAnimator.SetInteger("state", CORNER_STATE_OPEN);
				}
				//可以解锁小游戏
				else
				{
					preMiniLockState = CORNER_STATE_ACTIVATE;
					preMiniLockAnimator.SetInteger("state", CORNER_STATE_ACTIVATE);
				}
			}

		}


		public void SetMiniState(int state)
		{
			this.currentState = state;
			// ACTIVATE goes through OnGotMini, which waits 0.5 s before setting the animator and
			// notifying the view. Every other state is applied at once.
			if (currentState == CORNER_STATE_ACTIVATE)
			{
				StartCoroutine(OnGotMini());
			}
			else
			{
				miniStateAnimator.SetInteger("state", state);
			}
		}

		IEnumerator OnGotMini()
		{
			//赢小游戏播放动画周期
			yield return new WaitForSeconds(0.5f);
			miniStateAnimator.SetInteger("state", currentState);
			//mini播放周期之后打开详细页面
			worldMapView.OnGotMini(miniID);
		}

		//mini星星个数
		public void SetStars(int newState)
		{
			// Lights the first newState slots and shadows the rest. With three slots and newState
			// 2, slots 0 and 1 are lit and slot 2 is shadowed. progress_shadow must be at least as
			// long as progress.
			for (int i = 0; i < progress.Length; i++)
			{
				UISprite progressSprite = this.progress[i];
				UISprite shadowSprite = this.progress_shadow[i];
				if (i < newState)
				{
					progressSprite.gameObject.SetActive(true);
					shadowSprite.gameObject.SetActive(false);
				}
				else
				{
					progressSprite.gameObject.SetActive(false);
					shadowSprite.gameObject.SetActive(true);
				}
			}
		}

		//设置进度描述字符
		public void SetStarProgress(string current, string total, int totalstars, float starProgress, int _diffStar)
		{
			// The values are only cached here; ShowTip reads them when it builds the tip.
			this._currentStarCount = current;
			this._totalStarCount = total;
			this._starProgress = starProgress;
			this._totalstars = totalstars;
		}

		void OnDestroy()
		{
			// Releases the GAF movies registered under this object with ResourcesReloadManager.
			ResourcesReloadManager.RemoveAllGafMovies(base.gameObject);
		}
	}
}
