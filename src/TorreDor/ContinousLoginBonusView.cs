/*
 * The login bonus popup for playing on consecutive days: one mark per day, the days up to the one
 * reached are checked and the reached day is highlighted. The close button raises onClose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class ContinousLoginBonusView : WireableView, IContinousLoginBonusView
    {
        public event Action onClose;

        /// <summary>
        /// The check mark of each day, first day first.
        /// </summary>
        public List<GameObject> dayChecks = new List<GameObject>();

        /// <summary>
        /// The highlight of each day, first day first.
        /// </summary>
        public List<GameObject> dayHighlights = new List<GameObject>();

        public UILabel dayLabel;

        /// <summary>
        /// day counts from 1; days past the last mark show as the last one.
        /// </summary>
        public void SetDay(int day)
        {
            dayLabel.text = day.ToString();
            int count = Math.Max(dayChecks.Count, dayHighlights.Count);
            int reached = Math.Min(day, count);
            for (int i = 0; i < dayChecks.Count; i++)
            {
                NGUITools.SetActive(dayChecks[i], i < reached);
            }
            for (int i = 0; i < dayHighlights.Count; i++)
            {
                NGUITools.SetActive(dayHighlights[i], i == reached - 1);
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
