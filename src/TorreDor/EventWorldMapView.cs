/*
 * Drives the event world map screen. setCurrentEventWorldMap loads the event's map prefab and
 * collects its MapN pages. Init, run once from Start or UpdateLevelProgress, then puts a level
 * view on every numbered path node and orders them by number. UpdateLevelProgress sets each view's
 * stars from a per-level star array, and UpdateMap chooses the page that starts on screen and
 * stores it in the static lastMapIndex. Clicks and corner story animations pass through LockUI,
 * and page changes run through currentTweenState, which Update reads every frame to either follow
 * a drag or run the slide tween.
 */
using GAF.Core;
using GAF.Unity;
using calmefen;
using strange.extensions.signal.impl;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
	public class EventWorldMapView : WireableView, IEventWorldMapView, IBaseWorldMapView
	{
		public event Action<WorldMapEventSpecialLevelView> onRefreshEventSpecialLevel;
		public event Action<WorldMapSerialLevelView> onRefreshSerialLevel;
		/// <summary>
		/// Both forwarders check for a subscriber first, so calling them with none attached does
		/// nothing.
		/// </summary>
		public void OnRefreshEventSpecialLevel(WorldMapEventSpecialLevelView specialLevelView) {
			if (onRefreshEventSpecialLevel != null) {
				onRefreshEventSpecialLevel(specialLevelView);
			}
		}
		public void OnRefreshSerialLevel(WorldMapSerialLevelView serialLevelView) {
			if (onRefreshSerialLevel != null) {
				onRefreshSerialLevel(serialLevelView);
			}
		}

        /// <summary>
        /// GetFlyStarByID reads this array at star count minus one, and ResumeFlyStar parents a
        /// borrowed clip back under flyStarsCacheContainer.
        /// </summary>
        public GAFMovieClip[] flyStarsCache;
        public Transform flyStarsCacheContainer;
        private WorldMapLevelView_New[] _levelViews;
        private int startLevel;
        [HideInInspector]
        public bool isInit;
        /// <summary>
        /// Holds full level indices, that is startLevel plus the node name, because that is the
        /// value Init compares against this list.
        /// </summary>
        public List<int> bossNodeLevelID;
        public WorldMapRoot_New worldmap;
        [SerializeField]
        public GameObject levelNode;
        public GameObject[] newLevelNodes;
        public WorldMapLevelView_New bossNodeModel;
        public NewYearAvatar[] newYearAvatars;
        public GameObject rewardLevelText;
        private GAFMovieClip movie;
        public GameObject animNode;
        public GameObject blackTochNode;
        bool isCornerAnimationSkip = false;
        const string ANIMATION_STATE_TRIGGER_HIDE = "Hide";
        const string ANIMATION_STATE_TRIGGER_SHOW = "Show";
        public GameObject PanelActivity;
        public event Action<int, int> onSpecialLevelClicked;
        public event Action<int> onLevelClicked;
        public event Action<List<int>, int> onSerialLevelClicked;
        public event Action onUnlockAnimationFinished;
        public event Action onApplicationQuit;
        [HideInInspector]
        public int currentMapIndex = 0;

        private Vector3 dragTargetPos;
		public DragRecognizer dragRecogizer;

		/// <summary>
		/// Update reads this every frame: Dragging follows the finger or springs the page back,
		/// Auto runs the page-change tween, and None leaves the pages still.
		/// </summary>
		public WorldMapTween.TweenState currentTweenState = WorldMapTween.TweenState.None;
		/// <summary>
		/// The sign picks the slide offsets in InitFadeInMap, InitFadeOutMap and TweenMap; GoPreMap
		/// sets it to 1 and GoNextMap sets it to -1.
		/// </summary>
		int direction = 0;		
		Vector3 fadeOutTargetPos;
		Vector3 fadeInTargetPos;
		/// <summary>
		/// Holds the pages Map1, Map2 and so on in the order getActivityMap collects them, and both
		/// currentMapIndex and fadeOutMapIndex index into it.
		/// </summary>
		protected List<GameObject> _currentMap = new List<GameObject>();
		int fadeOutMapIndex = 0;
		[HideInInspector]
		public static int lastMapIndex = -1;

		public void UpdateNewyearAvatars(IUser userData)
		{
			// The stars of every level in a key's list are summed into one total for one avatar,
			// and the avatar slot comes from the key's thousands, so key 2005 gives 2005 / 1000 -
			// 1 = 1.
			foreach (int lv_ID in NewYear_Data.newyear_lv_avatar.Keys)
			{
				List<int> node = NewYear_Data.newyear_lv_avatar[lv_ID];
				int stars = 0;
				for (int i = 0; i < node.Count; i++)
				{
					stars += userData.GetStars(node[i]);
				}

				int actID = lv_ID / 1000 - 1;
				newYearAvatars[actID].SetStars(stars);
			}
		}

		public bool isBossLevel(int level)
		{
			return bossNodeLevelID.Contains(level);
		}

		private void Awake()
		{
			// This is set in Awake so that it is ready before Start calls Init.
			startLevel = LevelType.EVENT_AREAR_START_LEVEL;
		}

		void OnUnlockAnimationFinished()
		{
			// When LockUI returns false the notification is dropped, and every click handler below
			// uses the same 0.8 argument.
			if (!LockUI(0.8f)) return;
			onUnlockAnimationFinished();
		}

		public void OnLevelClicked(int index)
		{
			if (!LockUI(0.8f)) return;
			onLevelClicked(index);
		}

		public void OnSpecialLevelClicked(int levelId, int preLevelId)
		{
			// With no subscriber the method returns before LockUI, so an unhandled click takes no
			// lock.
			if (this.onSpecialLevelClicked != null)
			{
				if (!LockUI(0.8f)) return;
				onSpecialLevelClicked(levelId, preLevelId);
			}
		}

		public void OnSerialLevelClicked(List<int> levels, int preLevelId)
		{
			if (this.onSerialLevelClicked != null)
			{
				if (!LockUI(0.8f)) return;
				onSerialLevelClicked(levels, preLevelId);
			}
		}

		private void OnDestroy()
		{
			// This undoes the subscriptions made in Start.
			worldmap.onLevelClicked -= OnLevelClicked;
			worldmap.onUnlockAnimationFinished -= OnUnlockAnimationFinished;
            ResourcesReloadManager.RemoveAllGafMovies(gameObject);
		}
        
		private void Init(bool canJumpLevel = false)
		{
			// Init runs only once, and both Start and UpdateLevelProgress call it, so whichever
			// call comes first decides whether level numbers are hidden; Start passes false.
			if (isInit) return;
			
			List<WorldMapLevelView_New> levels = new List<WorldMapLevelView_New>();

            // _currentMap must be filled by setCurrentEventWorldMap before this runs, because with
            // no pages the loop does nothing, isInit still becomes true, and no level views ever
            // exist.
            for (int i = 0; i < _currentMap.Count; i++)
			{
				Transform nodes = _currentMap[i].GetComponentInChildren<WorldMapPathNodes>().gameObject.transform;
				_levelViews = new WorldMapLevelView_New[nodes.childCount];
				Transform levelNode = null;

				GameObject newNode = null;
				WorldMapLevelView_New currView = null;
				WorldMapLevelView_New lastView = null;
				int j = 0;
				int levelIndex = 0;
				for (j = 0; j < nodes.childCount; j++)
				{
					levelNode = nodes.GetChild(j);
					// Node names are numeric offsets from startLevel, so node "5" is level
					// startLevel + 5, and a name that is not numeric throws here.
					levelIndex = startLevel + int.Parse(levelNode.name);
					var eventLevelViewSurface = levelNode.GetComponent<EventLevelViewSurface>();
					if (isBossLevel(levelIndex))
					{
						newNode = Instantiate(bossNodeModel.gameObject);
					}
					else if (lastView == null)
					{
                        // While lastView is null, the template for a non-boss node is chosen in
                        // this order: a child named LevelNode_New_ plus the current event map id,
                        // then newLevelNodes at the surface's FaceType with out-of-range faces
                        // falling back to 0, then the default levelNode.
                        Transform oriLevelView = transform.Find("LevelNode_New_" + ModelInstance.Instance.acitivtyConfigService.currentEventMapId);
                        if (oriLevelView != null)
                        {
                            newNode = Instantiate(oriLevelView.gameObject);
                        }
						else if (eventLevelViewSurface != null)
						{
							int face = eventLevelViewSurface.FaceType;
							if (face >= newLevelNodes.Length) face = 0;
							newNode = Instantiate(newLevelNodes[face]);
						}
						else
						{
							newNode = Instantiate(this.levelNode);
						}
					}
					else
					{
						newNode = lastView.gameObject;
					}

					// Clearing the placeholder's sprite leaves only the instantiated view visible
					// at this spot.
					levelNode.GetComponent<UISprite>().spriteName = "";
					newNode.name = levelNode.name;
					newNode.gameObject.SetActive(true);

					// The view sits inside an extra container under the placeholder, so its
					// node_offset can shift it without moving the path node itself.
					GameObject node_container = new GameObject();
					node_container.transform.SetParent(levelNode);
					node_container.transform.localScale = Vector3.one;

					node_container.name = newNode.name + "_offset";
					node_container.layer = newNode.layer;

					newNode.transform.SetParent(node_container.transform);
					newNode.transform.localPosition = Vector3.zero;

					newNode.transform.localScale = Vector3.one;
					int.Parse(newNode.name);
					currView = newNode.GetComponent<WorldMapLevelView_New>();
					node_container.transform.localPosition = currView.node_offset;
					levels.Add(currView);
				}
			}

			// Names are compared as numbers across all pages, so "10" follows "9" rather than "1"
			// as in string order, and when names run from 0 upward the array index matches the
			// star array index.
			levels.Sort((a, b) =>
			{
				return int.Parse(a.name).CompareTo(int.Parse(b.name));
			});
			_levelViews = levels.ToArray();

			UpdateLevelNum(canJumpLevel);

			isInit = true;
		}

		void Start()
		{
			worldmap.onLevelClicked += OnLevelClicked;
			worldmap.onUnlockAnimationFinished += OnUnlockAnimationFinished;
			Init();

			UnlockUI();
			ForIPhoneX();
        }

        void ForIPhoneX()
        {
            // This is integer division, so 2436 / 1125 gives 2 and shrinks the panel to 0.88,
            // while 1920 / 1080 gives 1 and leaves the panel as it is.
            if (Screen.height / Screen.width >= 2)
            {
                PanelActivity.transform.localScale = new Vector3(0.88f, 0.88f);
            }
        }

		public void OnBossLevelClicked(WorldMapBossLevelView bossNode)
		{
			bossNode.PlayClickAnimation();
			// A boss view holds a level number one above the index OnLevelClicked takes, so
			// levelIndex 10 is sent as 9.
			OnLevelClicked(bossNode.levelIndex - 1);
		}

		public void UpdateLevelNum(bool isHideLevelNumber = false)
		{
			for (int i = 0; i < _levelViews.Length; ++i)
			{
				WorldMapLevelView_New level = _levelViews[i];
				// levelIndex becomes the bare numeric node name, not startLevel plus it, and this
				// is the value that PlayNewLevelAnimation and UpdateLevelProgress compare newLevel
				// against.
				level.levelIndex = level.name.ToInt(0, true);

				if (isHideLevelNumber)
				{
					level.HideLevelNumber();
				}
				else
				{
					level.RefreshLevelNumber();
				}
			}
		}

		public void PlayNewLevelAnimation(int newLevel, int newStarNum)
		{
			// Every view with a matching levelIndex plays the animation, so if no view matches,
			// nothing plays.
			for (int i = 0; i < _levelViews.Length; ++i)
			{
				WorldMapLevelView_New level = _levelViews[i];
				if (newLevel == level.levelIndex)
				{
					level.PlayGAFAnimation(newStarNum);
				}
			}
		}

		public void UpdateLevelProgress(int maxLevel, int[] starsPerLevel, int newLevel, bool canJumpLevel)
		{
			Init(canJumpLevel);
			int length = this._levelViews.Length;

			// In jump mode every level with stars shows them, and every other level gets the value
			// 4, including those past the end of the array.
			if (canJumpLevel)
			{
				for (int i = 0; i < length; ++i)
				{
					WorldMapLevelView_New level = this._levelViews[i];
					if (starsPerLevel.Length > i && starsPerLevel[i] > 0)
					{
						level.SetStars(starsPerLevel[i]);
					}
					else
					{
						level.SetStars(4);
					}
				}
			}
			else
			{

				// For example, with starsPerLevel [3, 2, 0, 0], indices 0 and 1 show 3 and 2.
				// Index 2 gets 4 because the level before it has stars, and index 3 gets 0. Index
				// 4, equal to the array length, gets 4, and later indices get 4 only if they are
				// listed in EVENT_FREE_START_LEVEL.
				for (int j = 0; j < length; ++j)
				{
					WorldMapLevelView_New level = _levelViews[j];
					var index = j;

					if (index < starsPerLevel.Length)
					{
						if (starsPerLevel[index] > 0)
						{
							// The view whose levelIndex equals newLevel keeps its current stars
							// here.
							if (newLevel != level.levelIndex)
							{
								level.SetStars(starsPerLevel[index]);
							}
						}
						else if (index == 0 || starsPerLevel[index - 1] > 0 || LevelType.EVENT_FREE_START_LEVEL.Contains(LevelType.EVENT_AREAR_START_LEVEL + index))
						{
							level.SetStars(4);
						}
						else
						{
							//最大关卡后后几个+0星级
							level.SetStars(0);
						}
					}
					else if (index == starsPerLevel.Length)
					{
						level.SetStars(4);
					}
					else
					{
						if (LevelType.EVENT_FREE_START_LEVEL.Contains(LevelType.EVENT_AREAR_START_LEVEL + index))
						{
							level.SetStars(4);
						}
						else
						{
							level.SetStars(0);
						}
					}
				}
			}

            // This runs after the stars are applied because UpdateMap may set an entry of this
            // same array to zero.
            UpdateMap(starsPerLevel, canJumpLevel);
        }

		public GAFMovieClip GetFlyStarByID(int starNum)
		{
			try
			{
                // Star count 1 maps to slot 0, and a count below 1, a count beyond the cache or a
                // missing cache all land in the catch and give null.
                return flyStarsCache[starNum - 1];
			}
			catch
			{
				return null;
			}
		}

        public void ResumeFlyStar(GAFMovieClip cache)
        {
            cache.transform.SetParent(flyStarsCacheContainer);
        }

        //点击触发动画
        public void CornerAnimClick(int index)
        {
            if (!this.LockUI(0.8f))
            {
                return;
            }

            // No callback is passed, so only the shared stop cleanup runs afterwards.
            ShowCornerAnim(index, null);
        }

        public void ShowCornerAnim(int index, System.Action callback)
        {
            // Only one corner animation can play at a time, because movie stays set until the stop
            // cleanup clears it.
            if (movie != null)
            {
                return;
            }

            isCornerAnimationSkip = false;

            var data = ModelInstance.Instance.cornerAnimationList.GetCornerAnimByLevel(index);
            // When the level has no animation, the method returns without calling callback.
            if (data == null)
            {
                return;
            }

            var flyClip = GAFAssetbundleCreater.createFlashByAssetBundle("Assets/GAF_Source/Story/" + data.cornerAni, clip =>
            {
                // The clip is put on the HUD sprite layer and the UI layer so that it renders
                // together with the interface.
                clip.settings.spriteLayerName = "HUD";
                clip.settings.spriteLayerValue = 7;
                clip.gameObject.layer = LayerMask.NameToLayer("UI");
            });
            GameObject flyGAF = flyClip != null ? flyClip.gameObject : null;
            
            if (flyGAF == null)
            {
				// When the clip cannot be created the callback still runs, so a caller waiting on
				// it goes on.
				if (callback != null)
				{
					callback();
				}

                return;
            }

            // While the clip plays, map dragging is off and blackTochNode is shown. The stop
            // cleanup undoes both, and StopCornerAnim also turns dragging back on.
            SetEventWorldMapDrag(false);
            blackTochNode.SetActive(true);
            Transform flyTransform = flyGAF.transform;
            flyTransform.parent = animNode.transform;
            movie = flyGAF.GetComponent<GAFMovieClip>();
            if (movie == null)
            {
                GameObject.Destroy(flyGAF);
            }
            TriggerAnimation(animNode, ANIMATION_STATE_TRIGGER_SHOW);

            //play animation

            movie.settings.playAutomatically = true;

            //play finished
            movie.on_stop_play += (GAFInternal.Core.IGAFMovieClip stoppedClip) =>
            {
                //hide node
                TriggerAnimation(animNode, ANIMATION_STATE_TRIGGER_HIDE);
                // After the Hide trigger, cleanup is queued through Loom with a 0.3 argument. It
                // destroys the clip, clears movie so another animation can start, restores input
                // and runs callback. It then crossfades the music from Story back to WorldMap and
                // unloads unused assets. Any exception is swallowed, and the steps after it are
                // skipped.
                Loom.QueueOnMainThread(() =>
				{
					try
					{
						GameObject.DestroyImmediate(movie.gameObject);
						movie = null;
						blackTochNode.SetActive(false);
						SetEventWorldMapDrag(true);

						if (callback != null)
						{
							callback();
						}

                        ModelInstance.Instance.audioService.Crossfade(MusicStreamId.Story, MusicStreamId.WorldMap, false);
                        Resources.UnloadUnusedAssets();
                    }
					catch { }
				}, 0.3f);
            };

            // Both branches end at the same local position, which is set after them, so only the
            // scale differs for corner_4_4 clips.
            if (data.cornerAni.Contains("corner_4_4"))
            {
                flyTransform.localScale = new Vector3(1.2857143f, 1.2857143f, 1.0f);
                flyTransform.localPosition = new Vector3(-428, 520);
            }
            else
            {
                flyTransform.localScale = new Vector3(1.8f, 1.8f, 1.0f);
            }

            flyTransform.localPosition = new Vector3(-428, 520);
        
            // This is the reverse of the Story-to-WorldMap crossfade in the stop cleanup.
            ModelInstance.Instance.audioService.Crossfade(MusicStreamId.WorldMap, MusicStreamId.Story, false);
        }

        private void SetEventWorldMapDrag(bool value)
        {
            if (dragRecogizer != null)
            {
                dragRecogizer.enabled = value;
            }
        }

        public void StopCornerAnim()
        {
            // When nothing is playing there is nothing to stop, and no lock is taken.
            if (movie == null)
            {
                return;
            }

            if (!this.LockUI(0.6f))
            {
                return;
            }

            SetEventWorldMapDrag(true);
            // Destroying the clip and clearing movie are left to the on_stop_play handler attached
            // in ShowCornerAnim.
            movie.stop();
        }

        private void TriggerAnimation(GameObject animatedObject, string trigger)
        {
            Animator ani = animatedObject.GetComponent<Animator>();
            if (ani == null)
            {
                return;
            }
            animatedObject.SetActive(true); //patch avoid init crash
            // Both triggers are reset first, so a Show or Hide still pending from an earlier call
            // cannot fire after the new one.
            ani.ResetTrigger(ANIMATION_STATE_TRIGGER_HIDE);
            ani.ResetTrigger(ANIMATION_STATE_TRIGGER_SHOW);
            ani.SetTrigger(trigger);
        }
		[HideInInspector]
		public IAudioService audioService { get; set; }
		public void SetFingerGesture(bool value)
		{
			if (dragRecogizer != null)
			{
				dragRecogizer.enabled = value;
			}
		}

		public bool GetFingerGesture()
		{
			// Reports false when there is no recognizer.
			return dragRecogizer != null && dragRecogizer.enabled;
		}

		#region 世界地图多个大地图类
		public void setCurrentEventWorldMap(IActivityConfig activitConfig)
        {
            // The map prefab is looked up by the current event map id, and this must run before
            // Init for any level views to be built.
            GameObject originPrefab = ResourcesEx.LoadResourcesOrLocal<GameObject>("Prefabs/UI/NGUI/EventWorldMap/" + activitConfig.currentEventMapId);
            if (originPrefab != null)
            {
                GameObject newMap = GameObject.Instantiate(originPrefab);
                newMap.name = activitConfig.currentEventMapId.ToString();
                newMap.transform.SetParent(PanelActivity.transform);
                newMap.transform.localPosition = Vector3.zero;
                newMap.transform.localScale = Vector3.one;
                newMap.SetActive(true);

                // This replaces the page list, and when the load fails the old list stays.
                this._currentMap = getActivityMap(newMap);
            }
            else
            {
                Debug.LogError("setCurrentEventWorldMap error: not find target activity map ! event map id=" + activitConfig.currentEventMapId);
            }

        }

		public List<GameObject> GetCurrentEventWorldMaps()
		{
			return _currentMap;
		}

		public GameObject GetCurrentEventWorldMap()
		{
			if (currentMapIndex < 0 || currentMapIndex >= _currentMap.Count)
			{
				Debug.LogError("EventWorldMapView+TweenMap GetCurrentEventWorldMap error: currentMapIndex out of range");
				return null;
			}

			return _currentMap[currentMapIndex];
		}

		public void UpdateMap(int[] starsPerLevel, bool canJumpLevel)
		{
			int index = 0;

            //获取当前需要显示的大图下标currentShowMapIndex
            if(LevelType.IsSerialLevel(ModelInstance.Instance.levelListService.currentLevelIndex))
            {
                // For a serial level, the first page whose WorldMapSerialLevelView lists the
                // current level is shown, and with no match the index stays 0.
                for (int i = 0; i < _currentMap.Count; i++)
                {
                    WorldMapSerialLevelView serialView = _currentMap[i].GetComponentInChildren<WorldMapSerialLevelView>();
                    if (serialView != null)
                    {
                        if (serialView.serialLevels.Contains(ModelInstance.Instance.levelListService.currentLevelIndex))
                        {
                            index = i;
                            break;
                        }
                    }
                }
            }
            else
            {
                //该部分为非连战关卡地图下标计算
                int currentIndex = 1;
                // maxIndex is the last level index on the shown pages, capped by the star array.
                // With EVENT_LEVEL_COUNT 20 and 2 shown pages it is 39, or 9 if only 10 star
                // entries exist.
                int maxIndex = LevelType.EVENT_LEVEL_COUNT * ModelInstance.Instance.acitivtyConfigService.GetMaxShowMapCount() - 1;

                maxIndex = Math.Min(maxIndex, starsPerLevel.Length - 1);

                if (canJumpLevel)
                {
                    if (lastMapIndex < 0)
                    {
                        // With no remembered page, the first level without stars below maxIndex
                        // picks the page, so index 25 at 20 levels per page gives page 1. If no
                        // such level is found, currentIndex stays 1 and page 0 is used.
                        for (int i = 0; i < maxIndex; i++)
                        {
                            if (starsPerLevel[i] <= 0)
                            {
                                currentIndex = i;
                                break;
                            }
                        }
                        index = currentIndex / LevelType.EVENT_LEVEL_COUNT;
                    }
                    else
                    {
                        index = lastMapIndex;
                    }
                }
                else
                {
                    //获取当前访问进度关卡编号
                    for (int i = maxIndex; i >= 0; i--)
                    {
                        // Scanning down from maxIndex finds the last level with stars, and the
                        // level after it decides the page, so stars up to index 19 give
                        // currentIndex 20 and page 1 at 20 levels per page. That entry is then set
                        // to zero in the caller's array.
                        if (starsPerLevel[i] > 0)
                        {
                            currentIndex = i + 1;
                            starsPerLevel[i] = 0;
                            break;
                        }
                    }

                    index = currentIndex / LevelType.EVENT_LEVEL_COUNT;

                    if(lastMapIndex >= 0)
                    {
                        // The remembered page is kept unless user.newLevelIndex is above 0.
                        if (ModelInstance.Instance.user.newLevelIndex <= 0)
                        {
                            index = lastMapIndex;
                        }
                    }
                }

                //防御大图越界
                if (index > _currentMap.Count - 1)
                {
                    index = _currentMap.Count - 1;
                }
            }

            //挑战关卡提前提问显示的大地图 与跳关逻辑无关
            if(LevelType.IsLongChallengeLevel(ModelInstance.Instance.levelListService.currentLevelIndex))
            {
                // currentChallengeMapID is 1-based here, so map 1 is page 0, and this value
                // overrides every choice made above.
                index = ModelInstance.Instance.levelListService.currentChallengeMapID - 1;
            }
                    
            Transform mapTransform = null;

			// With a single page there is no sliding, so that page is centred and becomes both the
			// current and the remembered page.
			if (_currentMap.Count == 1)
			{
				mapTransform = _currentMap[0].transform;
				mapTransform.localPosition = new Vector3(0, 0, 0);
				currentMapIndex = 0;
				lastMapIndex = currentMapIndex;
				return;
			}
			
			// The chosen page goes to x 0, and every other page goes to -HORIZONTAL_WIDTH, off to
			// one side.
			for (int i = 0; i < _currentMap.Count; i++)
			{
				mapTransform = _currentMap[i].transform;
				if (i < index)
				{
					mapTransform.localPosition = new Vector3(-WorldMapTween.HORIZONTAL_WIDTH, 0, 0);
				}
				else if (i == index)
				{
					mapTransform.localPosition = new Vector3(0, 0, 0);
					currentMapIndex = i;
					lastMapIndex = currentMapIndex;
				}
				else
				{
					mapTransform.localPosition = new Vector3(-WorldMapTween.HORIZONTAL_WIDTH, 0, 0);
				}
			}
		}

		void OnDrag(DragGesture dragGesture)
		{
			// Drags are ignored while a page-change tween is running.
			if (currentTweenState == WorldMapTween.TweenState.Auto)
			{
				return;
			}

			if (dragGesture.Phase != ContinuousGesturePhase.Started)
			{
				if (dragGesture.Phase == ContinuousGesturePhase.Updated)
				{
					currentTweenState = WorldMapTween.TweenState.Dragging;
					float dragDistance = dragGesture.TotalMove.x;
					// The visible drag is capped at 110 units either way, and CaculateDragPos
					// doubles it, so the page follows the finger by up to 220 units.
					if (Mathf.Abs(dragDistance) < 110)
					{
						CaculateDragPos(dragDistance);
					}
					else
					{
						float currentDistance = dragDistance > 0 ? 110 : -110;
						CaculateDragPos(currentDistance);
					}
				}
				else if (dragGesture.Phase == ContinuousGesturePhase.Ended)
				{
					float dragDistance = dragGesture.TotalMove.x;

					// Releasing under 110 units springs the page back. Beyond that, a drag to the
					// right goes to the previous page and a drag to the left goes to the next.
					if (Mathf.Abs(dragDistance) < 110)
					{
						Undo();
					}
					else
					{
						if (dragDistance > 0)
						{
							// drag right
							GoPreMap();
						}
						else
						{
							GoNextMap();
						}
					}
				}
			}
		}

		public void GoPreMap()
		{
			int nextMap = currentMapIndex - 1;
			// On the first page there is nothing before it, so the page springs back instead.
			if (nextMap < 0)
			{
				Undo();
			}
			else
			{
				audioService.Play(AudioId.MapSlide, true);
				// With direction 1 the incoming page starts at x -200 and the outgoing page moves
				// 200 to the right. currentMapIndex changes only after both are set up, because
				// InitFadeOutMap needs the old value.
				direction = 1;
				InitFadeInMap(nextMap);
				InitFadeOutMap(currentMapIndex);
				currentTweenState = WorldMapTween.TweenState.Auto;
				currentMapIndex = nextMap;

				lastMapIndex = currentMapIndex;
			}
		}

        /// <summary>
        /// 下一个地图界面
        /// </summary>
        public void GoNextMap()
		{
			int nextMap = currentMapIndex + 1;
			if (nextMap >= _currentMap.Count)
			{
                // Past the last shown page, EventWorldMapOutOfMapIndexArg is raised when the
                // config has more maps than are shown, and the page springs back in either case.
                int maxShowMap = ModelInstance.Instance.acitivtyConfigService.GetMaxShowMapCount();
                int maxMap = ModelInstance.Instance.acitivtyConfigService.GetMaxMapCount();
                if (maxShowMap < maxMap && maxShowMap > 0)
                {
                    var eventArg = new EventWorldMapOutOfMapIndexArg();
                    this.InvokeEvent(eventArg);
                }
                Undo();
			}
			else
			{
				audioService.Play(AudioId.MapSlide, true);
				direction = -1;
				InitFadeInMap(nextMap);
				InitFadeOutMap(currentMapIndex);
				currentTweenState = WorldMapTween.TweenState.Auto;
				currentMapIndex = nextMap;

				lastMapIndex = currentMapIndex;
			}
		}

		public void InitFadeInMap(int fadeInIndex)
		{
			GameObject fadeInMap = _currentMap[fadeInIndex].gameObject;
			// A page without a UIWidget throws before it is moved, and the empty catch leaves it
			// where it was.
			try
			{
				UIWidget fadeInWidget = fadeInMap.GetComponent<UIWidget>();

				Color fadeInColor = fadeInWidget.color;
				fadeInColor.a = 0;
				fadeInWidget.color = fadeInColor;

				float mapDistance = direction > 0 ? -200f : 200f;
				fadeInMap.transform.localPosition = new Vector3(mapDistance, 0, 0);
				fadeInTargetPos = Vector3.zero;
			}
			catch (Exception)
			{
			}
		}

		public void InitFadeOutMap(int fadeoutIndex)
		{
			fadeOutMapIndex = fadeoutIndex;
			GameObject fadeOutMap = _currentMap[fadeoutIndex].gameObject;
			try
			{
				UIWidget fadeOutWidget = fadeOutMap.GetComponent<UIWidget>();

				Color fadeoutColor = fadeOutWidget.color;
				fadeoutColor.a = 1;
				fadeOutWidget.color = fadeoutColor;

				float mapDistance = direction > 0 ? 200f : -200f;
				// The target is relative to where the page is now, normally x 0, so it ends at x
				// -200 or 200.
				fadeOutTargetPos = new Vector3(fadeOutMap.transform.localPosition.x + mapDistance, 0, 0);
			}
			catch (Exception)
			{
			}
		}

		public void Undo()
		{
			// Springing back reuses the Dragging state with a target of 0, so DragMap eases the
			// current page home and then idles once it is within 1 unit.
			currentTweenState = WorldMapTween.TweenState.Dragging;
			dragTargetPos = Vector3.zero;
		}

		private void CaculateDragPos(float distance)
		{
			// Moves of 0.1 units or less keep the old target.
			if (Mathf.Abs(distance) <= 0.1f)
			{
				return;
			}

			// 让拖动图片的速度和手指的速度一样
			Vector3 dragTarget = new Vector3(distance * 2, 0, 0);
			dragTargetPos = dragTarget;
		}

		void Update()
		{
			if (currentTweenState == WorldMapTween.TweenState.Dragging)
			{
				DragMap();
			}
			else if (currentTweenState == WorldMapTween.TweenState.Auto)
			{
				TweenMap();
			}

			// GetKeyDown is true only on the frame the key is pressed, and on that frame LockUI
			// decides whether onApplicationQuit is raised.
			if (Input.GetKeyDown(KeyCode.Escape) && !WorldMapView_New.NoEscape)
			{
				if (this.LockUI(0.5f))
				{
					onApplicationQuit();
				}
			}
		}

		private void DragMap()
		{
			// The index is clamped into the page list's range before use.
			currentMapIndex = Mathf.Clamp(currentMapIndex, 0, _currentMap.Count - 1);
			GameObject currentMap = _currentMap[currentMapIndex].gameObject;

			if (currentMap != null)
			{
				if (Mathf.Abs(currentMap.transform.localPosition.x - dragTargetPos.x) > 1)
				{
					// Each frame the page closes 20 * deltaTime of the remaining gap, about a
					// third at 60 fps, and it stops once within 1 unit.
					currentMap.transform.localPosition = Vector3.Lerp(currentMap.transform.localPosition, dragTargetPos, Time.deltaTime * 20);
				}
			}
		}

		private void TweenMap()
		{
			GameObject fadeOutMap = _currentMap[fadeOutMapIndex].gameObject;
			if (fadeOutMap != null)
			{
				if (Mathf.Abs(fadeOutMap.transform.localPosition.x - fadeOutTargetPos.x) > 1)
				{
					fadeOutMap.transform.localPosition = Vector3.Lerp(fadeOutMap.transform.localPosition, fadeOutTargetPos, Time.deltaTime * 20);
					UIWidget fadeoutWidget = fadeOutMap.GetComponent<UIWidget>();
					Color fadeoutColor = fadeoutWidget.color;
					// Alpha eases toward 0 at 0.7 of the movement rate, so the page is still
					// partly visible as it slows.
					fadeoutColor.a = Mathf.Lerp(fadeoutColor.a, 0, Time.deltaTime * 20 * 0.7f);
					fadeoutWidget.color = fadeoutColor;
				}
				else
				{
					//stop tween
					UIWidget fadeoutWidget = fadeOutMap.GetComponent<UIWidget>();
					Color fadeoutColor = fadeoutWidget.color;
					fadeoutColor.a = 0;
					fadeoutWidget.color = fadeoutColor;

					// Once the outgoing page arrives, it is parked at plus or minus
					// HORIZONTAL_WIDTH and its alpha is reset to 1, ready for a later
					// InitFadeInMap.
					if (direction > 0)
					{
						fadeOutMap.transform.localPosition = new Vector3(WorldMapTween.HORIZONTAL_WIDTH, 0, 0);
					}
					else
					{
						fadeOutMap.transform.localPosition = new Vector3(-WorldMapTween.HORIZONTAL_WIDTH, 0, 0);
					}
					fadeoutColor.a = 1;
					fadeoutWidget.color = fadeoutColor;

					fadeOutMap = null;
				}
			}

			GameObject fadeInMap = _currentMap[currentMapIndex].gameObject;
			if (fadeInMap != null)
			{
				if (Mathf.Abs(fadeInMap.transform.localPosition.x - fadeInTargetPos.x) > 1)
				{
					fadeInMap.transform.localPosition = Vector3.Lerp(fadeInMap.transform.localPosition, fadeInTargetPos, Time.deltaTime * 20);
					UIWidget fadeInWidget = fadeInMap.GetComponent<UIWidget>();
					Color fadeInColor = fadeInWidget.color;
					fadeInColor.a = Mathf.Lerp(fadeInColor.a, 1, Time.deltaTime * 20 * 0.7f);
					fadeInWidget.color = fadeInColor;
				}
				else
				{
					//stop tween
					UIWidget fadeInWidget = fadeInMap.GetComponent<UIWidget>();
					Color fadeInColor = fadeInWidget.color;
					fadeInColor.a = 1;
					fadeInWidget.color = fadeInColor;

					fadeInMap = null;
				}
			}

			// The tween ends only in a frame where both pages are within 1 unit of their targets.
			if (fadeInMap == null && fadeOutMap == null)
			{
				currentTweenState = WorldMapTween.TweenState.None;
			}
		}

		private List<GameObject> getActivityMap(GameObject panel)
        {
            // A negative count keeps every MapN child, and otherwise pages numbered above the
            // count are deactivated and left out.
            int maxCount = ModelInstance.Instance.acitivtyConfigService.GetMaxShowMapCount();

            var mapObjects = new List<GameObject>();
            int i = 1;
            // Children are found by the names Map1, Map2 and so on, and the search stops at the
            // first missing number, so Map1, Map2 and Map4 yield only two pages.
            do
            {
                Transform tmp = panel.transform.Find("Map" + i);
                if (tmp == null)
                {
                    break;
                }
                else
                {
                    bool needActive = true;
                    if (maxCount >= 0 && i > maxCount)
                    {
                        tmp.gameObject.SetActive(false);
                        needActive = false;
                    }

                    if (needActive)
                    {
                        tmp.gameObject.SetActive(true);
                        mapObjects.Add(tmp.gameObject);
                    }
                }
                i++;
            } while (true);
            return mapObjects;
        }
		#endregion
	}
}
