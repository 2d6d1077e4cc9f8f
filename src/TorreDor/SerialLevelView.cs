/*
 * Shows the serial-level cover, a row of level markers and localized texts built from values the
 * mediator sets before calling Refresh. Markers before levelIndex show as done, the one at
 * levelIndex as current and the rest as pending. isAllClear swaps both texts and which of the
 * start and confirm buttons is visible. Start and cancel clicks, and Esc through OnCancel, reach
 * the mediator through DelayInvoke coroutines given 0.2 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class SerialLevelView : WireableView, ISerialLevelView, IObjectivesView
    {
        public IList<ObjectiveProgress> progress { get; set; }
        public UILabel lblDescription;
        public UITexture cover2D;
        public GameObject btnStart;
        public GameObject btnConfirm;
        public UILabel subTitleLabel;
        public List<GameObject> levelObjs = new List<GameObject>();

        public string descriptionText { get; set; }
        public Texture coverTex { get; set; }
        public int levelIndex { get; set; }
        public bool isAllClear { get; set; }

        public event Action onStart;
        public event Action onCancel;

        public void Refresh()
        {
            // A null texture leaves the previous cover in place.
            if (coverTex != null)
            {
                cover2D.mainTexture = coverTex;
            }
            // For example, with three markers and levelIndex 1 the sprites become mini_level_bg_1,
            // serial_level_point, then mini_level_bg_2.
            for (int i = 0; i < levelObjs.Count; i++)
            {
                if (i < levelIndex)
                {
                    levelObjs[i].GetComponent<UISprite>().spriteName = "mini_level_bg_1";
                }
                else if (i == levelIndex)
                {
                    levelObjs[i].GetComponent<UISprite>().spriteName = "serial_level_point";
                }
                else
                {
                    levelObjs[i].GetComponent<UISprite>().spriteName = "mini_level_bg_2";
                }
            }
            lblDescription.text = ModelInstance.Instance.localizationService.GetText(isAllClear ? "Repeat_challenge_tip2" : "Repeat_challenge_tip1");
            subTitleLabel.text = ModelInstance.Instance.localizationService.GetText(isAllClear ? "Repeat_challenge_title2" : "Repeat_challenge_title");
            btnStart.SetActive(!isAllClear);
            btnConfirm.SetActive(isAllClear);
        }

        public void OnStartClick()
        {
            // The coroutine is skipped when nothing is subscribed; the delegate passed is the one
            // subscribed at click time.
            if (onStart != null)
            {
                StartCoroutine(DelayInvoke(onStart, 0.2f));
            }
        }
        public void OnCancel()
        {
            if (onCancel != null)
            {
                StartCoroutine(DelayInvoke(onCancel, 0.2f));
            }
        }

        public void OnEsc()
        {
            OnCancel();
        }

        public void HideWhenLoading()
        {

        }

        public void ShowAfterLoading()
        {
        }

        public void UnlockUI()
        {
        }
    }
}
