/*
 * Defines a level node on the world map and a comparer that orders nodes by their numeric
 * GameObject names. The node drives an Animator integer state for locked, one to three stars,
 * current or flying, and shows its level number. It plays a fly-star GAF clip borrowed from the
 * parent map view and hands the clip back when it stops or when the node is destroyed. The bubble
 * setters wait until Start has run.
 */
using System.Collections;
using UnityEngine;
using GAF.Core;

namespace TorreDor
{
    /// <summary>
    /// Names must parse as numbers or double.Parse throws; 3 sorts before 10, unlike string order.
    /// </summary>
    public class CompareName_New : System.Collections.Generic.IComparer<WorldMapLevelView_New>
    {
        public int Compare(WorldMapLevelView_New a, WorldMapLevelView_New b)
        {
            double aname = double.Parse(a.name);
            double bname = double.Parse(b.name);
            return System.Math.Sign(aname - bname);
        }
    }

    public class WorldMapLevelView_New : MonoBehaviour, IWorldMapLevelView_New
    {
        public float ANIMATION_INTERVAL = 0.1f;
        public int levelIndex;
        public UISprite nodeSprite;
        public UILabel label;

        GAFMovieClip currentFlyAni;
        public GameObject flyStarContainer;//飞星星节点

        IBaseWorldMapView worldMapView;

        public UnityEngine.Animator animator;
        public UnityEngine.Animation clickAnimation;

        public const int Locked = 0;
        public const int Star_1 = 1;
        public const int Star_2 = 2;
        public const int Star_3 = 3;
        public const int Current = 4;
        public const int Flying = 5;
        /// <summary>
        /// Holds the last state given to SetStars or PlayGAFAnimation; DelayAnimaton reapplies it
        /// when the fly clip stops.
        /// </summary>
        int currentState;
        public Vector3 node_offset;
        bool _isInit;


        public virtual LEVEL_TYPE nodeType
        {
            get
            {
                return LEVEL_TYPE.NORMAL;
            }
        }



        void OnEnable()
        {
            transform.localScale = Vector3.one;
        }

        public UISprite RewardSprite { get; set; }
        public GameObject RewardNode { get; set; }

        public GameObject heartRewardNode { get; set; }

        protected virtual void Start()
        {
            worldMapView = GetComponentInParent<IBaseWorldMapView>();
            // Releases the coroutines waiting in WaitSetBubblePic and WaitSetHeartBubblePic.
            _isInit = true;
        }

        void OnDestroy()
        {
            ClearGAF();
            worldMapView = null;
        }

        /// <summary>
        /// 显示关卡数字
        /// </summary>
        public void RefreshLevelNumber()
        {
            // On the event map with free event levels configured, the label uses LevelType's view
            // index. Otherwise, indices above 10000 are shown minus 9040, so 10041 reads 1001, and
            // all others are shown as they are.
            if (label != null)
            {
                if (LevelType.EVENT_FREE_START_LEVEL.Count > 0 && ModelInstance.Instance.levelListService.isInEventMap)
                {
                    //40100在地图上面显示娇小的关卡独立ID
                    label.text = LevelType.GetLevelViewIndex(levelIndex).ToString();
                }
                else
                {
                    if (levelIndex > 10000)
                    {
                        label.text = (levelIndex - 9040).ToString();
                    }
                    else
                    {
                        label.text = levelIndex.ToString();
                    }
                }
            }

        }

        /// <summary>
        /// 隐藏等级树
        /// </summary>
        public void HideLevelNumber()
        {
            if (label != null)
            {
                label.text = "";
            }
        }

        /// <summary>
        /// 播放飞星星动画
        /// </summary>
        /// <param name="starIndex">星星个数.1为一颗星. 2为三颗星(多一次动画)</param>
        public void PlayGAFAnimation(int starIndex)
        {
            // Zero or negative counts are raised to 1, and that value becomes the state restored
            // after the clip.
            if (starIndex <= 0)
            {
                starIndex = 1;
            }
            currentState = starIndex;

            StartCoroutine(DelayNodeFlyingAni(starIndex));
        }

        /// <summary>
        /// After 0.5 seconds, a clip for this count is fetched from the map view, placed at
        /// flyStarContainer and played from frame 1. Then 0.4 seconds later the animator is
        /// enabled, and a frame after that it is set to Flying. Each step logs rather than throws,
        /// and nothing more happens if no clip is returned.
        /// </summary>
        IEnumerator DelayNodeFlyingAni(int startIndex)
        {
            yield return new WaitForSeconds(0.5f);
            currentFlyAni = worldMapView.GetFlyStarByID(startIndex);
            if (currentFlyAni != null)
            {
                try
                {
                    currentFlyAni.transform.SetParent(flyStarContainer.transform);
                    currentFlyAni.transform.localPosition = Vector3.zero;
                    currentFlyAni.transform.localScale = Vector3.one;
                    currentFlyAni.gameObject.SetActive(true);
                    // ClearGAF removes this handler, so a returned clip no longer calls back into
                    // this node.
                    currentFlyAni.on_stop_play += DelayAnimaton;
                    currentFlyAni.gotoAndPlay(1);
                }
                catch (System.Exception)
                {
                    bool isNull = currentFlyAni == null;
                    Log.Error("DelayNodeFlyingAni currentFlyAni is null" + isNull + " " + levelIndex, "");
                }
                yield return new WaitForSeconds(0.4f);
                //使得开场动画好看点
                try
                {
                    animator.enabled = true;
                }
                catch (System.Exception)
                {
                    bool isNull = animator == null;
                    Log.Error("DelayNodeFlyingAni animator is null" + isNull + " " + levelIndex, "");
                }
                yield return new WaitForEndOfFrame();
                try
                {
                    animator.SetInteger("state", Flying);
                }
                catch (System.Exception)
                {
                    bool isNull = animator == null;
                    Log.Error("DelayNodeFlyingAni animator is null" + isNull + " " + levelIndex, "");
                }
            }
        }


        /// <summary>
        /// 停止播放gaf动画
        /// </summary>
        public void StopGAFAnimation()
        {
            ClearGAF();
        }


        /// <summary>
        /// If GetStars for levelIndex - 1 is positive and differs from the new state, the animator
        /// shows that stored count instead, for any state other than Locked, Current or Flying. For
        /// example, SetStars(1) with 3 stored plays 3, while currentState keeps 1.
        /// </summary>
        public virtual void SetStars(int newState)
        {
            animator.enabled = true;
            currentState = newState;
            animator.SetInteger("state", currentState);
            var keepStars = ModelInstance.Instance.user.GetStars(levelIndex - 1);
            if (keepStars > 0 && keepStars != currentState && currentState != Current && currentState != Flying && currentState != Locked)
            {
                animator.SetInteger("state", keepStars);
            }
        }

        public void OnDisableAnimator()
        {
            animator.enabled = false;
        }

        /// <summary>
        /// Runs when the fly clip stops: the clip is returned to the map view first, then the state
        /// saved by PlayGAFAnimation is applied.
        /// </summary>
        public void DelayAnimaton(GAFInternal.Core.IGAFMovieClip _mc)
        {
            ClearGAF();
            SetStars(currentState);
        }

        /// <summary>
        /// The clip is handed back only while the map view is still known, and currentFlyAni is
        /// cleared in every case, so a second call only resets the null field.
        /// </summary>
        public void ClearGAF()
        {
            if (currentFlyAni != null && worldMapView != null)
            {
                currentFlyAni.on_stop_play -= DelayAnimaton;
                currentFlyAni.gameObject.SetActive(false);
                worldMapView.ResumeFlyStar(currentFlyAni);
            }
            currentFlyAni = null;
        }
        public void SetBubblePic(string picName, bool show)
        {
            StartCoroutine(WaitSetBubblePic(picName, show));

        }
        /// <summary>
        /// Waits one frame per loop until Start has run. When show is false, the node is hidden
        /// and, after one more frame, the sprite name is still assigned.
        /// </summary>
        IEnumerator WaitSetBubblePic(string picName, bool show)
        {
            while (!_isInit)
            {
                yield return null;
            }
            RewardNode.SetActive(show);
            if (!show)
            {
                yield return null;
            }
            RewardSprite.spriteName = picName;
            yield return null;
        }

        public void SetHeartBubblePic(bool show)
        {
            StartCoroutine(WaitSetHeartBubblePic(show));

        }
        IEnumerator WaitSetHeartBubblePic(bool show)
        {
            while (!_isInit)
            {
                yield return null;
            }
            heartRewardNode.SetActive(show);
            if (!show)
            {
                yield return null;
            }
        }

    }

}
