/*
 * The activity reward screen: one row per mission of the open activity (ActivityRewardItem), with
 * the count of missions done. A row's get button raises onGetAward with its config; the close
 * button raises onClose. DelayDestotyTrbGrid clears the rows once the close animation is over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Foundation.Json;

namespace TorreDor
{
    public class ActivityRewardView : WireableView, IActivityRewardView
    {
        public event Action onClose;
        public event Action<NewActivityItemConfig> onGetAward;

        /// <summary>
        /// Time the close animation takes before the rows are cleared.
        /// </summary>
        public const float DESTROY_GRID_DELAY = 0.5f;

        public UIGrid grid;

        /// <summary>
        /// The row copied for each mission; kept hidden itself.
        /// </summary>
        public ActivityRewardItem itemTemplate;

        public UILabel doneLabel;

        public void RefreshItems(List<NewActivityItemConfig> configlist, ILocalizationService local, IRewardDic rewdic, ActivityRewardMissionData missionData)
        {
            NGUITools.SetActive(itemTemplate.gameObject, false);
            ClearGrid();
            if (configlist == null)
            {
                doneLabel.text = "";
                return;
            }
            foreach (NewActivityItemConfig config in configlist)
            {
                GameObject go = NGUITools.AddChild(grid.gameObject, itemTemplate.gameObject);
                NGUITools.SetActive(go, true);
                go.GetComponent<ActivityRewardItem>().Set(config, local, rewdic, missionData, OnGetAward);
            }
            grid.Reposition();
            doneLabel.text = missionData.GetDoneMissionNum(configlist) + "/" + configlist.Count;
        }

        public void DelayDestotyTrbGrid()
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(DelayInvoke(ClearGrid, DESTROY_GRID_DELAY));
            }
            else
            {
                ClearGrid();
            }
        }

        /// <summary>
        /// Removes the rows, leaving the template when it sits in the grid.
        /// </summary>
        private void ClearGrid()
        {
            for (int i = grid.transform.childCount - 1; i >= 0; i--)
            {
                Transform child = grid.transform.GetChild(i);
                if (child != itemTemplate.transform)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        private void OnGetAward(NewActivityItemConfig config)
        {
            if (LockUI() && onGetAward != null)
            {
                onGetAward(config);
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
