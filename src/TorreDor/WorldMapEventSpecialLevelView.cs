/*
 * Special level node on the event map that finds its parent EventWorldMapView in Start and asks it
 * to refresh this node on Start and on later enables. SetState shows the off map point sprite for
 * Lock and the on sprite for every other state. A click replays the selection animation and
 * reports levelId and preLevelId to the view.
 */
using UnityEngine;
using System.Collections;

namespace TorreDor
{
    public enum EventSpecialLevelState
    {
        Lock,
        Unlock,
        STARS,
        HIDDEN
    }
    public class WorldMapEventSpecialLevelView : MonoBehaviour
    {
        public int levelId = -1;//这个节点关联的关卡ID
        public int preLevelId = -1;//上一个Level
        public UISprite isLockSprite;
        public Animation clickAnim;
        EventSpecialLevelState mState;

        [HideInInspector]
        public EventWorldMapView eventWorldMapView;


        public void Start()
        {
            eventWorldMapView = GetComponentInParent<EventWorldMapView>();
            Refresh();
        }

        /// <summary>
        /// On the first enable the view is not yet found, so only Start's refresh takes effect.
        /// </summary>
        public void OnEnable()
        {
            Refresh();
        }

        void Refresh()
        {
            if (eventWorldMapView != null)
            {
                eventWorldMapView.OnRefreshEventSpecialLevel(this);
            }
        }

        public void SetState(EventSpecialLevelState _state)
        {
            mState = _state;
            if (mState == EventSpecialLevelState.Lock)
            {
                isLockSprite.spriteName = "map_point_off";
            }
            else
            {
                isLockSprite.spriteName = "map_point_on";
            }
        }


        public void OnSpecialLevelClick()
        {
            // Stopping all coroutines restarts the animation if the node is clicked again within
            // 0.8 seconds.
            StopAllCoroutines();
            StartCoroutine(DelayDisableClickAnimation());
            if (eventWorldMapView != null)
            {
                eventWorldMapView.OnSpecialLevelClicked(levelId, preLevelId);
            }
        }


        private IEnumerator DelayDisableClickAnimation()
        {
            clickAnim.enabled = true;
            yield return new WaitForEndOfFrame();
            clickAnim.Play("node_selectedAnimation");
            yield return new WaitForSeconds(0.8f);
            clickAnim.enabled = false;
        }

        void OnDestroy()
        {
            ResourcesReloadManager.RemoveAllGafMovies(gameObject);

        }
    }
}
