/*
 * Holds two corner treasure markers, one found under an EventWorldMapView and one under a
 * WorldMapView_New. Each drives an Animator integer state of idle, activate, open or click from
 * the player's progress. Clicking an open or activating corner asks the parent view to open it;
 * any other click plays the click state, which resets to -1 after half a second. The event corner
 * works out progress from stored stars itself, while the other asks its parent view to refresh it.
 */
using UnityEngine;

namespace TorreDor
{
    public class EventWorldMapCorner : MonoBehaviour
    {
        public const int CORNER_STATE_IDLE = 0;
        public const int CORNER_STATE_ACTIVATE = 1;
        public const int CORNER_STATE_OPEN = 2;
        public const int CORNER_STATE_CLICK = 3;
        public Animator cornerAnimator;
        public bool isCallbackInvoke;
        public int open_threshold = 0;//下一个龙宫的解锁节点
        private int lastLevelNum;
        private EventWorldMapView worldMapView;
        // Use this for initialization
        void Start()
        {
            worldMapView = GetComponentInParent<EventWorldMapView>();
            OnRefreshCorner();
        }
        /// <summary>
        /// Progress is the highest event level with any stars, relative to the first event level.
        /// Stars on the first and third levels give unlocked 3 and a maxLevel of start + 3, the
        /// level after the highest starred one; gaps below it are not counted.
        /// </summary>
        void OnRefreshCorner()
        {
            int unlocked = 0;
            for (int i = LevelType.EVENT_AREAR_START_LEVEL; i <= LevelType.EVENT_AREAR_MAX_LEVEL; ++i)
            {
                int stars = ModelInstance.Instance.user.GetStars(i);
                if (stars > 0)
                {
                    unlocked = i - LevelType.EVENT_AREAR_START_LEVEL + 1;
                }
            }
            int maxLevel = LevelType.EVENT_AREAR_START_LEVEL + unlocked;
            // The callback runs only when SetState queues it. With no popup showing, the reveal
            // plays at once; otherwise it is attached to popupComplete.eventCorner and deferred.
            SetState(maxLevel, index =>
            {
                if (!EventWorldMapMediator.havePopup)
                {
                    worldMapView.ShowCornerAnim(index, () =>
                   {
                       // After the reveal, the UI is locked for 0.8 seconds. If the unlock config
                       // has a key equal to maxLevel, that level is stored and the corner treasure
                       // view is requested, and the return ends the scan at the first match.
                       NGUIMask.CurrentInstance.LockUI(0.8f);
                       foreach (var item in ModelInstance.Instance.unlockConfigList.unlockCornerDic)
                       {

                           if (item.Key == maxLevel)
                           {
                               ModelInstance.Instance.uIState.eventCornerLevel = maxLevel;
                               ModelInstance.Instance.managedViewEvent.Dispatch("!ShowCornerTreasure");
                               return;
                           }

                       }
                   });
                    // Mail, save and mail refresh are dispatched right after the reveal starts,
                    // not in its completion callback.
                    ModelInstance.Instance.user.AddLocalMail("corner_" + index);
                    ModelInstance.Instance.saveUser.Dispatch(true);
                    ModelInstance.Instance.updateMail.Dispatch();
                }
                else
                {
                    ModelInstance.Instance.uIState.popupComplete.eventCorner += () =>
                    {
                        worldMapView.ShowCornerAnim(index, () =>
                                                      {
                                                          NGUIMask.CurrentInstance.LockUI(0.8f);
                                                          foreach (var item in ModelInstance.Instance.unlockConfigList.unlockCornerDic)
                                                          {

                                                              if (item.Key == maxLevel)
                                                              {
                                                                  ModelInstance.Instance.uIState.eventCornerLevel = maxLevel;
                                                                  ModelInstance.Instance.managedViewEvent.Dispatch("!ShowCornerTreasure");
                                                                  return;
                                                              }

                                                          }
                                                      }
                        );
                        ModelInstance.Instance.user.AddLocalMail("corner_" + index);
                        ModelInstance.Instance.saveUser.Dispatch(true);
                        ModelInstance.Instance.updateMail.Dispatch();
                    };
                }
            }
            );
        }

        /// <summary>
        /// Both branches play the same sound; only an open or activating corner forwards
        /// open_threshold to the map view.
        /// </summary>
        public void onClick()
        {
            int state = cornerAnimator.GetInteger("state");
            if (state == CORNER_STATE_OPEN || state == CORNER_STATE_ACTIVATE)
            {
                DefaultButton.audioService.Play(AudioId.GachaStart);
                worldMapView.CornerAnimClick(open_threshold);
            }
            else
            {
                DefaultButton.audioService.Play(AudioId.GachaStart);
                cornerAnimator.SetInteger("state", CORNER_STATE_CLICK);
                Invoke("DelayReset", 0.5f);
            }
        }
        void DelayReset()
        {
            cornerAnimator.SetInteger("state", -1);
        }

        /// <summary>
        /// Only a level exactly at open_threshold can activate, and only when it is the map's
        /// auto-next level and unlockNewLevel is set. The callback is then queued through
        /// Loom.QueueOnMainThread, if it is present and isCallbackInvoke is on. Levels past the
        /// threshold show open and lower ones idle.
        /// </summary>
        public void SetState(int levelNum, System.Action<int> callback)
        {
            if (levelNum == open_threshold)
            {
                if (levelNum == ModelInstance.Instance.uIState.worldMap.autoNextLevel && ModelInstance.Instance.uIState.worldMap.unlockNewLevel)
                {
                    //误差，多玩家，升级的时候不能完美的解开这个龙宫，所以，在这里增加一次
                    cornerAnimator.SetInteger("state", CORNER_STATE_ACTIVATE);
                    if (callback != null && isCallbackInvoke)
                    {
                        Loom.QueueOnMainThread(() =>
                        {
                            callback(levelNum);

                        }, 2);
                    }

                }
                else
                {
                    cornerAnimator.SetInteger("state", CORNER_STATE_OPEN);
                }
            }
            else if (levelNum > open_threshold)
            {
                cornerAnimator.SetInteger("state", CORNER_STATE_OPEN);
            }
            else
            {
                cornerAnimator.SetInteger("state", CORNER_STATE_IDLE);
            }
            lastLevelNum = levelNum;
        }
    }

    /// <summary>
    /// Asks its parent WorldMapView_New to refresh it in Start and on every enable after that.
    /// OnEnable skips the first enable, which comes before Start, because the view is only found in
    /// Start.
    /// </summary>
    public class WorldMapCorner : MonoBehaviour
    {
        public const int CORNER_STATE_IDLE = 0;
        public const int CORNER_STATE_ACTIVATE = 1;
        public const int CORNER_STATE_OPEN = 2;
        public const int CORNER_STATE_CLICK = 3;
        public Animator cornerAnimator;
        public bool isCallbackInvoke;
        public int open_threshold;
        private int lastLevelNum;
        /// <summary>
        /// True until the first SetState, which only sets open or idle, so a threshold that is
        /// already passed does not replay the activation.
        /// </summary>
        private bool isInit = true;
        private WorldMapView_New worldMapView;

        void Start()
        {
            worldMapView = GetComponentInParent<WorldMapView_New>();
            worldMapView.OnRefreshMapCorner(this);
        }

        void OnEnable()
        {
            if (worldMapView != null)
            {
                worldMapView.OnRefreshMapCorner(this);
            }
        }

        public void onClick()
        {
            int state = cornerAnimator.GetInteger("state");
            if (state == CORNER_STATE_OPEN || state == CORNER_STATE_ACTIVATE)
            {
                DefaultButton.audioService.Play(AudioId.GachaStart);
                worldMapView.CornerAnimClick(open_threshold);
            }
            else
            {
                DefaultButton.audioService.Play(AudioId.GachaStart);
                cornerAnimator.SetInteger("state", CORNER_STATE_CLICK);
                Invoke("DelayReset", 0.5f);
            }
        }

        void DelayReset()
        {
            cornerAnimator.SetInteger("state", -1);
        }

        /// <summary>
        /// After the first call, reaching the threshold activates only when the previous level was
        /// below it. For example, with threshold 5, a move from 4 to 5 activates, while 5 followed
        /// by 5 stays open.
        /// </summary>
        public void SetState(int levelNum, System.Action<int> callback)
        {
            if (isInit)
            {
                isInit = false;
                if (levelNum >= open_threshold)
                {
                    cornerAnimator.SetInteger("state", CORNER_STATE_OPEN);
                }
                else
                {
                    cornerAnimator.SetInteger("state", CORNER_STATE_IDLE);
                }
            }
            else if (levelNum == open_threshold)
            {
                if (lastLevelNum >= levelNum)
                {
                    cornerAnimator.SetInteger("state", CORNER_STATE_OPEN);
                }
                else
                {
                    cornerAnimator.SetInteger("state", CORNER_STATE_ACTIVATE);
                    if (callback != null && isCallbackInvoke)
                    {
                        Loom.QueueOnMainThread(() =>
                        {
                            callback(levelNum);

                        }, 2);
                    }
                }
            }
            else if (levelNum > open_threshold)
            {
                cornerAnimator.SetInteger("state", CORNER_STATE_OPEN);
            }
            else
            {
                cornerAnimator.SetInteger("state", CORNER_STATE_IDLE);
            }
            lastLevelNum = levelNum;
        }
    }
}
