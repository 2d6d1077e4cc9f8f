/*
 * Controls a node for a series of event levels on an event world map. The node reports itself to
 * the parent EventWorldMapView on Start and on each enable. SetState switches it between a closed
 * look, with a countdown to the next local midnight, and an open look marking how many series
 * points are done. Taps replay the selection animation and pass serialLevels and preLeveID to the
 * view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
	/// <summary>
	/// 专题活动系列关卡节点
	/// </summary>
	public class WorldMapSerialLevelView : MonoBehaviour
	{
		//对应关卡编号
		public int preLeveID;
		public List<int> serialLevels;
		public GameObject openObj;
		public GameObject closeObj;
		public UILabel remainTime;
		public List<GameObject> levelObj = new List<GameObject>();
		public Animation clickAnim;
		[HideInInspector] public EventWorldMapView eventWorldMapView;
		private int levelState;
		private int levelIndex;

		public void Start()
		{
			eventWorldMapView = GetComponentInParent<EventWorldMapView>();
			Refresh();
		}

		public void OnEnable()
		{
			this.Refresh();
		}

		void Refresh()
		{
			if (eventWorldMapView != null)
			{
				eventWorldMapView.OnRefreshSerialLevel(this);
			}
		}

		public void SetState(int levelState, int levelIndex)
		{
			this.levelState = levelState;
			// State 0 shows the closed look and ticks the countdown every second, starting at
			// once. CancelInvoke first keeps repeated calls from stacking timers.
			if (levelState == 0)
			{
				this.levelIndex = 0;
				openObj.SetActive(false);
				closeObj.SetActive(true);
				this.CancelInvoke("SetRemainTime");
				InvokeRepeating("SetRemainTime", 0, 1f);
				return;
			}
			else
			{
				this.levelIndex = levelIndex;
				SetOpenState();
			}
		}

		void SetOpenState()
		{
			openObj.SetActive(true);
			closeObj.SetActive(false);
			for (int i = 0; i < levelObj.Count; i++)
			{
				// With levelIndex 2 and four points, the first two show "map_point_on" and the
				// rest "map_point_blue".
				if (this.levelIndex > i)
				{
					levelObj[i].GetComponent<UISprite>().spriteName = "map_point_on";
				}
				else
				{
					levelObj[i].GetComponent<UISprite>().spriteName = "map_point_blue";
				}
			}
		}

		void SetRemainTime()
		{
            #region 获取时间剩余时间倒计时
            // Time left until tomorrow's midnight. At 22:30:15 it is 5385 seconds, shown as
            // "01:29" because seconds are not displayed.
            DateTime now = DateTime.Now;
            now = new DateTime(now.Year, now.Month, now.Day);
            DateTime nowDay = now.AddDays(1);
            TimeSpan dis = nowDay - DateTime.Now;
            //余下总秒数
            long seconds = (long)dis.TotalSeconds;
            int h = ((int)seconds / 3600);
            int m = ((int)seconds % 3600 / 60);
            int s = ((int)seconds % 60);
            remainTime.text = string.Format("{0:D2}:{1:D2}", h, m);
            //秒数为1表示已经第二天了
            if (seconds <= 1)
            {
                this.CancelInvoke("SetRemainTime");
                this.Invoke("SetOpenState", seconds);
            }
            #endregion
        }


        public void OnSerialLevelClick()
		{
			// Halts an earlier tap's animation coroutine before starting a new one.
			StopAllCoroutines();
			StartCoroutine(DelayDisableClickAnimation());
			if (eventWorldMapView != null)
			{
				eventWorldMapView.OnSerialLevelClicked(this.serialLevels, preLeveID);
			}
		}

		IEnumerator DelayDisableClickAnimation()
		{
			clickAnim.enabled = true;
			yield return new WaitForEndOfFrame();
			clickAnim.Play("node_selectedAnimation");
			yield return new WaitForSeconds(0.8f);
			//此处不可以直接设置不可用 不然下次调用的时候 动画无效
			clickAnim.enabled = false;
		}

		void OnDestroy()
		{
			// Stops the countdown and releases the GAF movies registered under this object.
			this.CancelInvoke("SetRemainTime");
			ResourcesReloadManager.RemoveAllGafMovies(base.gameObject);
		}
	}
}
