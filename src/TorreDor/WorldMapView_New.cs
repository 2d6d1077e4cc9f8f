/*
 * Drives the world map screen, the swipeable sequence of map pages with the player's avatar,
 * friend markers, level bubbles and story corner animations. It relays map and avatar callbacks
 * outward through its events, mostly behind LockUI. A horizontal drag moves the page through
 * mapTween: short drags snap back, long drags start an automatic fade to the neighbouring page.
 * When that fade ends, OnFadeInTweenEnd reapplies the cached level progress, picture bubbles,
 * heart levels and avatar to the new page. Updates that need a page to be initialised run as
 * coroutines that poll its isInit flag once per frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GAF.Core;
using GAFInternal.Model;
using GAFInternal.Core;

namespace TorreDor
{
	public class WorldMapView_New : WireableView, IWorldMapView, IBaseWorldMapView
	{
		/// <summary>
		/// When set, Update ignores the Escape key entirely.
		/// </summary>
		public static bool NoEscape = false;


		/*=================================== Object ===================================*/
		[HideInInspector] public IAudioService audioService { get; set; }
		[HideInInspector] public IActivityConfig activityConfig { get; set; }
		[HideInInspector] public IImageCachingService imageCache{ get; set; }

		#region Event

		public event Action<int> onLevelClicked;
		public event Action onUnlockAnimationFinished;
		public event Action mapLoaded;
		public event Action<KeyCode> onLevelKey;
		public event Action<int> onLevelLockClicked;
		public event Action<int> updateMap;
		public event Action<int> updateCurrentMapLevelNum;
		public event Action<WorldMapMiniLevelView> onRefreshMiniLevel;
		public event Action<WorldMapMiniLevelView> onMiniLevelClick;
		public event Action<WorldMapCorner> onRefreshCorner;
		public event Action onApplicationQuit;
		public event Action<int> onMiniLockClick;
		public event Action<int> onGotMini;
		public event Action<WorldMapMiniLevelView> onShowMiniLevelView;
		public event Action onDelayAction;
		public event Action<bool, string> onForceSetWorldMapDrag;
		public event Action<bool> onCornerAnimationStop;
		public event Action<int> onReachLockLevel;
		public event Action<int> onUndoReachNextMap;
		#endregion

		public WorldMapRoot_New worldmap;
		public WorldMapTween mapTween;
		public DragRecognizer dragRecogizer;
		public GameObject blackTochNode;
		public GameObject animNode;
		public float delay_action_time = 3.0f;
		public GameObject friendPrefab;
		/// <summary>
		/// Friends grouped by their level. ShowFriendOnMap fills it only while it is empty, and
		/// ClearMapFriends empties it.
		/// </summary>
		private Dictionary<int, List<FriendData>> friendsDic = new Dictionary<int, List<FriendData>>();
		private List<int> heartLevels = new List<int>();
		public int miniState { get; set; }
		public string miniRequireStars { get; set; }
		public int miniProgressLevel { get; set; }
		public int miniID { get; set; }
		private GAFMovieClip movie;
		public GAFMovieClip[] flyStarsCache;
		public Transform flyStarsCacheContainer;
		public WorldMapList mapList;
		public GameObject worldMapList;
		public string comingSoonText { private get; set; }
		/// <summary>
		/// Kept so OnFadeInTweenEnd can apply the same picture bubbles to whichever page becomes
		/// current.
		/// </summary>
		Dictionary<int, string> _dicLevelPic;
		public WorldMapUserCollection _userCollection;
		/// <summary>
		/// Set after the first non-null picture; from then on SetUserPicture only changes the head
		/// by id.
		/// </summary>
		bool _isLoggedIn = false;
		public WorldMapAvatar _avatar;
		/// <summary>
		/// These four cached progress values are reapplied to each page that becomes current after
		/// a swipe.
		/// </summary>
		public int _maxLockLevelNum { get; set; }
		public int _maxLevel { get; set; }
		public int[] _starsPerLevel { get; set; }
		public int _crrentLevel { get; set; }
		public int maxLevelNum { get; set; }

		/// <summary>
		/// OnDestroy removes these same subscriptions except the avatar callback, which is assigned
		/// rather than added.
		/// </summary>
		private void Start()
		{
			mapTween.onDragEnd += OnDragMapEnd;
			mapTween.onFadeInTweenEnd += OnFadeInTweenEnd;
			_avatar.animationFinished = OnUnlockAnimationFinished;
			worldmap.onLevelClicked += OnLevelClicked;
			worldmap.onUnlockAnimationFinished += OnUnlockAnimationFinished;
			ForIPhoneX();
		}

		void OnDestroy()
		{
			mapTween.onDragEnd -= OnDragMapEnd;
			mapTween.onFadeInTweenEnd -= OnFadeInTweenEnd;
			worldmap.onLevelClicked -= OnLevelClicked;
			worldmap.onUnlockAnimationFinished -= OnUnlockAnimationFinished;
            ResourcesReloadManager.RemoveAllGafMovies(this.gameObject);
        }
		public void HideWhenLoading()
		{
			// Moves the view 10000 units along x instead of deactivating it; ShowAfterLoading
			// returns it to the origin.
			transform.localPosition = new Vector3(10000f, 0f, 0f);
		}

		public void ShowAfterLoading()
		{
			transform.localPosition = Vector3.zero;
		}

		/// <summary>
		/// On Escape, a playing corner animation is stopped first and nothing else happens. Only
		/// when none is playing, and LockUI(0.5f) returns true, is onApplicationQuit raised.
		/// </summary>
		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape) && !NoEscape)
			{
				if (movie  != null)
				{
					StopCornerAnim();
					return;
				}
				if (LockUI(0.5f))
					onApplicationQuit();
			}
		}

		void ForIPhoneX()
		{
			// Integer division, so the screen must be at least twice as tall as wide; a ratio of
			// 1.9 truncates to 1 and keeps the default scale.
			if (Screen.height / Screen.width >= 2)
			{
				worldMapList.transform.localScale = new Vector3(0.88f, 0.88f);
			}
		}

		public override void Refresh()
		{
			Shader.SetGlobalVector("clipRange", new Vector4(1990, 10, 2010, -10));
			worldmap.gameObject.SetActive(true);
			// Invoke looks the method up by name, so renaming DelayAction stops onDelayAction from
			// being raised after delay_action_time seconds (3 by default).
			Invoke("DelayAction", delay_action_time);
			blackTochNode.SetActive(false);

			UnlockUI();
		}

		public override void Remove()
		{
			worldmap.gameObject.SetActive(false);
		}

		void DelayAction()
		{
			onDelayAction();
		}

		public void SetMapAvatar(bool show)
		{
			if (show)
				_avatar.ShowMesh();
			else
				_avatar.HideMesh();
		}
		public void ShowFriendOnMap(List<FriendData> allFriends)
		{
			// An empty list returns without refreshing. A later non-empty list is ignored while
			// friendsDic already holds data, until ClearMapFriends empties it.
			if (allFriends.Count == 0)
			{
				return;
			}
			if (friendsDic.Count == 0)
			{
				foreach (var f in allFriends)
				{
					if (!friendsDic.ContainsKey(f.level))
						friendsDic[f.level] = new List<FriendData>();
					friendsDic[f.level].Add(f);
				}
			}
			RefreshFriends();
		}


		public void ClearMapFriends()
		{
			foreach (var map in mapList.currentMapList.Values)
			{
				map.GetComponent<WorldMapPath_New>().ClearMapFriends();
			}
			friendsDic.Clear();
		}

		/// <summary>
		/// Applies the friend markers to a given page and does nothing when the image cache or page
		/// is missing. RefreshFriends below always targets the current page.
		/// </summary>
		void RefreshMapFriends(WorldMapPath_New map)
		{
			if (friendsDic == null)
				return;
			if (imageCache == null)
				return;
			if (null == map)
				return;
			map.SetMapFriends(friendsDic, friendPrefab, imageCache);
		}

		void RefreshFriends()
		{
			if (friendsDic == null) return;
			mapList.currentMap.GetComponent<WorldMapPath_New>().SetMapFriends(friendsDic, friendPrefab, imageCache);
		}
		
		/// <summary>
		/// Gestures are ignored while an automatic slide runs. While dragging, the offset is
		/// clamped to ±110 and doubled by CaculateDragPos: a 50 move targets x = 100, a 150 move
		/// targets 220. On release, a move shorter than 110 snaps back, and if it was leftward it
		/// also raises onUndoReachNextMap. A longer move goes to the previous page when positive
		/// and to the next page when negative.
		/// </summary>
		void OnDrag(DragGesture dragGesture)
		{
			if (mapTween.currentTweenState == WorldMapTween.TweenState.Auto)
				return;
			switch (dragGesture.Phase)
			{
				case ContinuousGesturePhase.Started:
					break;
				case ContinuousGesturePhase.Updated:
					mapTween.currentTweenState = WorldMapTween.TweenState.Dragging;
					mapTween.dragMap = mapList.currentMap.GetComponent<WorldMapPath_New>();
					float distance = dragGesture.TotalMove.x;
					if (Mathf.Abs(distance) < 110)
					{
						CaculateDragPos(distance);
					}
					else
					{
						float realDis = distance > 0 ? 110f : -110f;
						CaculateDragPos(realDis);
					}
					break;
				case ContinuousGesturePhase.Ended:
					float distance1 = dragGesture.TotalMove.x;
					if (Mathf.Abs(distance1) < 110)
					{
						Undo();
						if (distance1 < 0)
						{
							// dragMap is the page captured during the Updated phase.
							onUndoReachNextMap.Invoke(mapTween.dragMap.startLevel);
						}
					}
					else
					{
						if (distance1 > 0)
							GoPreMap();
						else
							GoNextMap();
						RefreshFriends();
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Offsets within ±0.1 leave the previous target unchanged; otherwise the page target is
		/// twice the finger offset on x.
		/// </summary>
		void CaculateDragPos(float distance)
		{
			if (Mathf.Abs(distance) <= 0.1f)
				return;

			Vector3 targetPos = new Vector3(distance * 2, 0, 0);
			mapTween.dragTargetPos = targetPos;
		}

		/// <summary>
		/// A zero target in the Dragging state makes mapTween pull the current page back to rest.
		/// </summary>
		public void Undo()
		{
			mapTween.dragMap = mapList.currentMap.GetComponent<WorldMapPath_New>();
			mapTween.currentTweenState = WorldMapTween.TweenState.Dragging;
			mapTween.dragTargetPos = Vector3.zero;
		}

		/// <summary>
		/// With no previous page it behaves like a short drag. direction = 1 tells OnFadeInTweenEnd
		/// to read the incoming page from preMap. The Auto state makes OnDrag ignore further
		/// gestures during the slide.
		/// </summary>
		public void GoPreMap()
		{
			if (mapList.preMap == null)
			{
				Undo();
				return;
			}
			WorldMapPath_New currentMapPath = mapList.currentMap.GetComponent<WorldMapPath_New>();
			WorldMapPath_New preMapPath = mapList.preMap.GetComponent<WorldMapPath_New>();
			if (null == preMapPath)
			{
				Debug.LogError("GoPreMap preMapPath is null");
				return;
			}
			audioService.Play(AudioId.MapSlide, true);
			mapTween.direction = 1;
			mapTween.InitFadeInMap(preMapPath);
			mapTween.InitFadeOutMap(currentMapPath);
			currentMapPath.StopAllCoroutines();
			if (currentMapPath.miniLevel != null)
				currentMapPath.miniLevel.HideTip();
			mapTween.currentTweenState = WorldMapTween.TweenState.Auto;
			currentMapPath.HideMiniAnimation();
			preMapPath.ShowMiniAnimation();

			RefreshMapFriends(preMapPath);
		}

		/// <summary>
		/// Mirrors GoPreMap with direction -1. When no next page exists it snaps back and raises
		/// onUndoReachNextMap with the dragged page's start level.
		/// </summary>
		public void GoNextMap()
		{
			GameObject nextMapObj = mapList.nextMap;
			if (nextMapObj == null)
			{
				Undo();
				onUndoReachNextMap.Invoke(mapTween.dragMap.startLevel);
				return;
			}
			WorldMapPath_New nextPath = nextMapObj.GetComponent<WorldMapPath_New>();
			WorldMapPath_New currentPath = mapList.currentMap.GetComponent<WorldMapPath_New>();
			if (null == nextPath)
			{
				Debug.LogError("GoNextMap nextMapPath is null");
				return;
			}
			audioService.Play(AudioId.MapSlide, true);
			mapTween.direction = -1;
			mapTween.InitFadeInMap(nextPath);
			mapTween.InitFadeOutMap(currentPath);
			currentPath.StopAllCoroutines();
			if (currentPath.miniLevel != null)
				currentPath.miniLevel.HideTip();
			mapTween.currentTweenState = WorldMapTween.TweenState.Auto;
			currentPath.HideMiniAnimation();
			nextPath.ShowMiniAnimation();
			RefreshMapFriends(nextPath);

		}

		/// <summary>
		/// Positive asks whether a previous page exists, negative asks about the next page, and
		/// zero is always false.
		/// </summary>
		public bool canMove(int dir)
		{
			if (dir > 0)
			{
				if (mapList.CanMovePre())
				{
					return true;
				}
				else return false;
			}
			else if (dir < 0)
			{
				if (mapList.CanMoveNext())
				{
					return true;
				}
				else return false;
			}
			else return false;
		}

		public void RemoveUserPictures()
		{
			_userCollection.RemoveAll();
		}

		/// <summary>
		/// The first non-null picture sets the avatar image once. Every later call, or a null
		/// picture, sets the head by h_id instead.
		/// </summary>
		public void SetUserPicture(Sprite picture, int h_id)
		{
			if (!_isLoggedIn && picture != null)
			{
				_isLoggedIn = true;
				_avatar.SetUserPicture(picture);
			}
			else
			{
				_avatar.SetUserHead(h_id);
			}
		}

		/// <summary>
		/// Contains no yield before its end, so it runs to completion inside StartCoroutine. When
		/// the level is on the current page, the avatar moves from a start node to the max-level
		/// node shifted 26 units down. Otherwise the avatar is hidden.
		/// </summary>
		public IEnumerator UpdateAvatar(int maxLevel, bool animated, int maxLockLevel)
		{
			if (maxLevel == 960)
			{
				maxLevel = 10000;
			}
			//调整头像在最大节点旁边，并播放帧动画
			WorldMapPath_New currentMapPath = mapList.currentMap.GetComponent<WorldMapPath_New>();
			Vector3 nodePos = currentMapPath.GetMaxLevelNodePosition(maxLevel,maxLockLevel);
			Vector3 passedNodePos;
			// Negative values become 0, e.g. -3 gives 0, and non-negative values pass through
			// unchanged.
			int maxLevelTemp = Mathf.Clamp(maxLevel, 0, maxLevel);
			if (currentMapPath.isLevelInMap(maxLevelTemp))
			{
				_avatar.transform.SetParent(currentMapPath.transform);
				if (animated)
				{
					// Entering a page whose first level is the next to play, the avatar starts
					// 2000 units left of its target; otherwise it starts at the previous level's
					// node.
					if ((maxLevel + 1) == currentMapPath.startLevel)
						passedNodePos = nodePos + new Vector3(-2000, 0, 0);
					else
						passedNodePos = currentMapPath.GetPassedLevelNodePosition(maxLevel - 1);
				}
				else
				{
					passedNodePos = nodePos;
				}
				nodePos += new Vector3(0, -26f, 0);
				currentMapPath._avatar = _avatar;
				_avatar.SetPosition(passedNodePos, nodePos, animated);
			}
			else
			{
				_avatar.gameObject.SetActive(false);
			}
			yield break;
		}

		public void OnDragMapEnd()
		{
		}

		/// <summary>
		/// The incoming page is picked by direction (1 from preMap, -1 from nextMap) before
		/// UpdateShowMap runs and direction is reset to 0. Only then is currentMap read again to
		/// receive the cached progress, bubbles, hearts and a non-animated avatar placement.
		/// </summary>
		public void OnFadeInTweenEnd()
		{
			WorldMapPath_New board = mapList.currentMap.GetComponent<WorldMapPath_New>();
			if (mapTween.direction > 0)
			{
				board = mapList.preMap.GetComponent<WorldMapPath_New>();
			}
			else if (mapTween.direction < 0)
			{
				board = mapList.nextMap.GetComponent<WorldMapPath_New>();
			}
			int currentLevel = board.startLevel;
			updateCurrentMapLevelNum(currentLevel);
			_crrentLevel = currentLevel;
			mapList.UpdateShowMap(_crrentLevel, maxLevelNum);
			mapTween.direction = 0;
			board = mapList.currentMap.GetComponent<WorldMapPath_New>();
			board.UpdateLevelProgress(_maxLevel, _starsPerLevel,0, _maxLockLevelNum);
			board.UpdateLevelPicBubble(_dicLevelPic);
			board.UpdateHeartLevel(heartLevels);
			StartCoroutine(UpdateAvatar(_maxLevel, false, _maxLockLevelNum));

		}

		/// <summary>
		/// These click and finish handlers drop the input when LockUI returns false, so rapid
		/// repeats within the lock time raise nothing.
		/// </summary>
		void OnUnlockAnimationFinished()
		{
			if (!LockUI(0.8f))
				return;
			onUnlockAnimationFinished();
		}

		public void OnLevelClicked(int index)
		{
			if (!LockUI(0.8f))
				return;
			onLevelClicked(index);
		}

		public void OnLevelLockClicked(int index)
		{
			if (!LockUI(0.8f))
				return;
			onLevelLockClicked(index);
		}

		public void RemoveFriendPictures()
		{
			if (worldmap != null)
			{
				RemoveUserPictures();
			}
		}

		/// <summary>
		/// Stores the pictures for later page switches and applies them once the current page is
		/// initialised.
		/// </summary>
		public void UpdateLevelPicBubble(Dictionary<int, string> dicLevelPic)
		{
			_dicLevelPic = dicLevelPic;
			StartCoroutine(DelayUpdateLevelPicBubble(_dicLevelPic));
		}

		public void UpdateLevelHeartBubble(List<int> levels)
		{
			if (levels == null) return;
			heartLevels = levels;
			StartCoroutine(DelayUpdateHeartLevel(heartLevels));
		}

		/// <summary>
		/// The page is captured before waiting, so if the current page changes meanwhile, the
		/// captured page still gets the update.
		/// </summary>
		IEnumerator DelayUpdateLevelPicBubble(Dictionary<int, string> dicLevelPic)
		{
			WorldMapPath_New currentMap = mapList.currentMap.GetComponent<WorldMapPath_New>();
			while (!currentMap.isInit)
			{
				yield return null;
			}
			currentMap.UpdateLevelPicBubble(dicLevelPic);

			yield break;
		}

		IEnumerator DelayUpdateHeartLevel(List<int> levels)
		{
			WorldMapPath_New currentMap = mapList.currentMap.GetComponent<WorldMapPath_New>();
			while (!currentMap.isInit)
			{
				yield return null;
			}
			currentMap.UpdateHeartLevel(levels);

			yield break;
		}


		/// <summary>
		/// Caches the values OnFadeInTweenEnd reapplies, updates the shown pages, then finishes
		/// asynchronously in DelayUpdateLevelProgress.
		/// </summary>
		public void UpdateLevelProgress(int currentLevel, int maxLevel, int[] starsPerLevel, bool avatarAnimated, int newLevel, int newStars, int maxLockNum)
		{
			_maxLevel = maxLevel;
			_starsPerLevel = starsPerLevel;
			_crrentLevel = currentLevel;
			_maxLockLevelNum = maxLockNum;
			mapList.UpdateShowMap(currentLevel, maxLevelNum);
			StartCoroutine(DelayUpdateLevelProgress(avatarAnimated, newLevel, newStars));
		}

		/// <summary>
		/// updateCurrentMapLevelNum fires before waiting for isInit. The avatar is then placed, and
		/// after 0.5 s the new-level animation plays when newLevel is positive.
		/// </summary>
		IEnumerator DelayUpdateLevelProgress(bool avatarAnimated, int newLevel, int newStar)
		{
			WorldMapPath_New currentMap = mapList.currentMap.GetComponent<WorldMapPath_New>();
			updateCurrentMapLevelNum(currentMap.startLevel);

			while (!currentMap.isInit)
			{
				yield return null;
			}
            currentMap.UpdateLevelProgress(_maxLevel, _starsPerLevel, newLevel, _maxLockLevelNum);
            WorldMapLevelLockView lockNode = currentMap.GetLockLevelNodeByLevel(_maxLevel + 1);
			// Example: _maxLevel 20 finds a lock node at 21; with newLevel 20 and _maxLockLevelNum
			// 15 all conditions hold, so onReachLockLevel(21) fires and the avatar moves without
			// animation.
			if (lockNode != null && newLevel>0 && (newLevel + 1) == lockNode.levelNum && _maxLockLevelNum < lockNode.levelNum)
			{
				//到达新的升级节点 在地图添加开锁节点
				onReachLockLevel(lockNode.levelNum);
				avatarAnimated = false;
			}
			StartCoroutine(UpdateAvatar(_maxLevel, avatarAnimated, _maxLockLevelNum));
			yield return new WaitForSeconds(0.5f);
			if(newLevel > 0)
				currentMap.PlayNewLevelAnimation(newLevel, newStar);

			yield break;
		}
		#region DragGesture

		public void SetFingerGesture(bool value)
		{
			if (dragRecogizer != null)
			{
				dragRecogizer.enabled = value;
			}
		}

		public bool GetFingerGesture()
		{
			return (dragRecogizer != null && dragRecogizer.enabled == true);
		}
		#endregion

		#region CornerAnimation

		/// <summary>
		/// Triggers the animation.
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <param name="trigger">Trigger.</param>
		void TriggerAnimation(GameObject obj, string trigger)
		{
			Animator animator = obj.GetComponent<Animator>();

			if (animator == null)
				return;

			obj.SetActive(true);
			animator.ResetTrigger(ANIMATION_STATE_TRIGGER_HIDE);
			animator.ResetTrigger(ANIMATION_STATE_TRIGGER_SHOW);
			animator.SetTrigger(trigger);
		}

		private const string ANIMATION_STATE_TRIGGER_HIDE = "Hide";
		private const string ANIMATION_STATE_TRIGGER_SHOW = "Show";


		#region CornerAnimClick
		public void CornerAnimClick(int index)
		{
			if (!LockUI(0.8f))
				return;
			ShowCornerAnim(index, null);
		}
		#endregion
		/// <summary>
		/// Reset when a corner animation starts and set by StopCornerAnim; it is passed to
		/// onCornerAnimationStop to tell a skipped animation from a completed one.
		/// </summary>
		private bool isCornerAnimationSkip = false;

		public ICornerAnimList _cornerAnimList{get;set;}

		/// <summary>
		/// Shows the corner animation.
		/// </summary>
		/// <param name="index">Index.</param>
		public void ShowCornerAnim(int index, Action callback)
		{
            if (movie != null)
                return;
			isCornerAnimationSkip = false;
            ICornerAnim cornerAnim = _cornerAnimList.GetCornerAnimByLevel(index);
            if (cornerAnim == null)
            {
				if (callback != null)
					callback();
                return;
            }
            string resourceName = "Assets/GAF_Source/Story/" + cornerAnim.cornerAni;
            
            GameObject flashObject = null;
            if (!cornerAnim.cornerAni.Equals("corner_1_1"))
            {
                flashObject = GAFAssetbundleCreater.createFlashByAssetBundle(resourceName,
                    (baseClip) =>
                    {
                       baseClip.settings.spriteLayerName = "HUD";
                       baseClip.settings.spriteLayerValue = 99;
                        // Layer 5 is Unity's built-in UI layer.
                        baseClip.gameObject.layer = 5;
               
                    })?.gameObject;
            }
            else
            {
                flashObject = GameObject.Instantiate(calmefen.ResourcesEx.LoadResourcesOrLocal("Prefabs/UI/NGUI/Gaf_Source/" + cornerAnim.cornerAni)) as GameObject;
            }
			if (flashObject == null)
            {
				if (callback != null)
					callback();
                return;
            }
			GameObject go = flashObject;
            onForceSetWorldMapDrag(false, "CORNER_ANIM");
            blackTochNode.SetActive(true);
            Transform _transform = go.transform;
            _transform.parent = animNode.transform;
            movie = go.GetComponent<GAFMovieClip>();

            movie.settings.spriteLayerName = "HUD";
            movie.settings.spriteLayerValue = 99;
            movie.gameObject.layer = 5;
            if (movie == null)
            {
                GameObject.Destroy(go);
            }
            TriggerAnimation(animNode, ANIMATION_STATE_TRIGGER_SHOW);
			movie.settings.playAutomatically = true;
            // Cleanup runs on the main thread via Loom after 0.3 s. It destroys the clip, clears
            // movie so a new animation can start, restores drag and music, and runs callback
            // before onCornerAnimationStop. Any exception ends the block quietly, skipping the
            // steps after it.
            movie.on_stop_play += (obj) =>
            {
                TriggerAnimation(animNode, ANIMATION_STATE_TRIGGER_HIDE);
				Loom.QueueOnMainThread(()=>{
					try{
						if (!cornerAnim.cornerAni.Equals("corner_1_1"))
							DestroyImmediate(movie.gameObject);
						else
							Destroy(movie.gameObject);
						movie = null;
						blackTochNode.SetActive(false);
                        onForceSetWorldMapDrag(true, "CORNER_ANIM");

						if (callback != null)
							callback();
						if (onCornerAnimationStop != null)
							onCornerAnimationStop(isCornerAnimationSkip);
						audioService.Crossfade(MusicStreamId.Story, MusicStreamId.WorldMap);
                     
                       Resources.UnloadUnusedAssets();
					}catch{
					}

				}, 0.3f);
			};
			// Any name containing "corner_4_4" is scaled by 1.2857143, all others by 1.8.
			if (cornerAnim.cornerAni.Contains ("corner_4_4")) {
				_transform.localScale = new Vector3 (1.2857143f, 1.2857143f, 1);
				_transform.localPosition = new Vector3 (-428, 520);
			} else {
				_transform.localScale = new Vector3 (1.8f, 1.8f, 1);
			}
			_transform.localPosition = new Vector3 (-428, 520);
            audioService.Crossfade(MusicStreamId.WorldMap, MusicStreamId.Story);
		}

		/// <summary>
		/// Stops the corner animation.
		/// </summary>
		public void StopCornerAnim()
		{
			if (movie == null)
				return;
			if (!LockUI(0.6f))
				return;
			isCornerAnimationSkip = true;
			movie.stop();

		}
		#endregion


		#region 共用UI

		/// <summary>
		/// These forwarders raise their events only when a handler is attached; only
		/// OnMiniLevelClick also goes through LockUI.
		/// </summary>
		public void OnRefreshMiniLevel(WorldMapMiniLevelView miniLevel)
		{
			if (onRefreshMiniLevel != null)
				onRefreshMiniLevel(miniLevel);
		}

		public void OnMiniLevelClick(WorldMapMiniLevelView miniLevel)
		{
			if (!LockUI(0.8f))
				return;
			if (onMiniLevelClick != null)
				onMiniLevelClick(miniLevel);
		}

		public void OnRefreshMapCorner(WorldMapCorner corner)
		{
			if (onRefreshCorner != null)
				onRefreshCorner(corner);
		}

		public void OnMiniLockClick(int miniID)
		{
			if (onMiniLockClick != null)
				onMiniLockClick(miniID);
		}

		public void OnDelayShowMiniLevelView(WorldMapMiniLevelView miniLevel)
		{
			if (onShowMiniLevelView != null)
				onShowMiniLevelView(miniLevel);
		}

		public void OnGotMini(int miniID)
		{
			if (onGotMini != null)
				onGotMini(miniID);
		}

		#endregion

		#region StarAnimtion

		/// <summary>
		/// starNum is 1-based: 1 reads index 0. Out-of-range values such as 0, or a missing array,
		/// return null through the catch.
		/// </summary>
		public GAFMovieClip GetFlyStarByID(int starNum)
		{
			try
			{
				return flyStarsCache[starNum - 1];
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Returns a borrowed star clip to the cache container.
		/// </summary>
		public void ResumeFlyStar(GAFMovieClip cache)
		{
			cache.transform.SetParent(flyStarsCacheContainer);
		}

		#endregion
	}
}
