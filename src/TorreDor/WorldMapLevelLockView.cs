/*
 * Level node that adds lock icons to the normal node behaviour. SetStars accepts two extra states,
 * 7 and 8, which show or hide the locks and then display the node as the current level.
 */
using System.Collections;
using UnityEngine;

namespace TorreDor
{
    public class WorldMapLevelLockView : WorldMapLevelView_New
    {
        public const int Current_Locked = 7;
        public const int Current_Unlocked = 8;
        public int levelNum;//关卡Index
        public GameObject[] lockObj;//锁
        public override LEVEL_TYPE nodeType
        {
            get
            {
                return LEVEL_TYPE.LOCK;
            }
        }


        protected override void Start()
        {
            base.Start();
        }

        public void SetLockVisible(bool isVisible)
        {
            var index = 0;
            // A null array is treated as empty.
            for (index = 0; lockObj != null && index < lockObj.Length; index++)
            {
                lockObj[index].SetActive(isVisible);
            }
        }

        /// <summary>
        /// StopAllCoroutines also cancels any bubble coroutines the base class started on this
        /// component.
        /// </summary>
        public void PlayClickAnimation()
        {
            if (gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
                StartCoroutine(DelayDisableClickAnimation());
            }
        }

        private IEnumerator DelayDisableClickAnimation()
        {
            clickAnimation.enabled = true;
            yield return new WaitForEndOfFrame();
            clickAnimation.Play("node_selectedAnimation");
            yield return new WaitForSeconds(0.8f);
            clickAnimation.enabled = false;
        }

        /// <summary>
        /// Plain Locked keeps the locks shown, and every other base state hides them. SetStars(7)
        /// shows the locks and plays state 4, SetStars(8) hides them and plays 4, and SetStars(2)
        /// hides them and passes 2 on.
        /// </summary>
        public override void SetStars(int newState)
        {
            switch (newState)
            {
                case Current_Locked:
                    SetLockVisible(true);
                    base.SetStars(Current);
                    break;
                case Locked:
                    base.SetStars(newState);
                    SetLockVisible(true);
                    break;
                case Current_Unlocked:
                    SetLockVisible(false);
                    base.SetStars(Current);
                    break;
                default:
                    SetLockVisible(false);
                    base.SetStars(newState);
                    break;
            }
        }
    }
}
