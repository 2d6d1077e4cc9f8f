/*
 * The daily check-in popup: one frame per day of the login activity (CheckInFrame, copied from the
 * template) with the day's reward icon and count, the days already checked in marked clear, and the
 * activity's dates. SetCurrentClear marks the day just checked in. The close button shows only
 * once the check-in has been answered (SetCloseEnable); it raises onClose, as the back key does then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class PopupCheckInView : WireableView, IPopupCheckInView
    {
        public event Action onClose;

        public UIGrid grid;

        /// <summary>
        /// The frame copied for each day; kept hidden itself.
        /// </summary>
        public CheckInFrame frameTemplate;

        public UILabel timeLimitLabel;

        public GameObject closeButton;

        private readonly List<CheckInFrame> _frames = new List<CheckInFrame>();

        public void SetAwardConfig(IList<ILoginConfig> list, IRewardDic dic, int checkInCount)
        {
            NGUITools.SetActive(frameTemplate.gameObject, false);
            NGUITools.SetActive(closeButton, false);
            foreach (CheckInFrame frame in _frames)
            {
                Destroy(frame.gameObject);
            }
            _frames.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                GameObject go = NGUITools.AddChild(grid.gameObject, frameTemplate.gameObject);
                NGUITools.SetActive(go, true);
                CheckInFrame frame = go.GetComponent<CheckInFrame>();
                IReward reward = dic.GetItemByID(list[i].reward_id);
                if (reward != null)
                {
                    if (!string.IsNullOrEmpty(reward.icon))
                    {
                        frame.iconSprite.spriteName = reward.icon;
                    }
                    frame.numLabel.text = "x" + reward.num;
                }
                else
                {
                    frame.numLabel.text = "";
                }
                NGUITools.SetActive(frame.clearAnimSprite.gameObject, i < checkInCount);
                _frames.Add(frame);
            }
            grid.Reposition();
        }

        /// <summary>
        /// checkInCount counts the days checked in, the day just done included.
        /// </summary>
        public void SetCurrentClear(int checkInCount)
        {
            if (checkInCount > 0 && checkInCount <= _frames.Count)
            {
                NGUITools.SetActive(_frames[checkInCount - 1].clearAnimSprite.gameObject, true);
            }
        }

        public void SetCloseEnable()
        {
            NGUITools.SetActive(closeButton, true);
        }

        public void SetTimeLimit(DateTime start_time, DateTime over_time)
        {
            timeLimitLabel.text = start_time.ToString("yyyy/MM/dd") + " - " + over_time.ToString("yyyy/MM/dd");
        }

        public void OnEsc()
        {
            if (closeButton.activeSelf)
            {
                OnClose();
            }
        }

        public void OnClose()
        {
            if (LockUI() && onClose != null)
            {
                onClose();
            }
        }
    }
}
