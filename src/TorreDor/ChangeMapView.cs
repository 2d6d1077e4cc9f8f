/*
 * Drives the map-change transition: a panel clip rectangle that grows from 1×1 to 4000×4000 to
 * reveal a picture, then shrinks back. StartAnim chooses the picture: the default node for players
 * below level 3, the child of PanelActivityNode named after the current event map id when the
 * event map is on, and otherwise one random node. FadeIn and FadeOut share the size fields and
 * each stops the other's coroutines first, then raise onFadeInDone or onFadeOutDone at the end,
 * which the mediator uses to sequence the map switch and the hide.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace TorreDor {
    public class ChangeMapView : WireableView, IChangeMapView {
        /// <summary>
        /// Growth per fixed update: the mask goes 1, 101, … 3901, then is clamped to 4000, which is
        /// 40 steps.
        /// </summary>
        private int step = 100;
        /// <summary>
        /// Shrink per fixed update: from 4000 down by 110 reaches 40 after 36 steps and is clamped
        /// to 1 on the 37th.
        /// </summary>
        private int stepOut = 110;
        private int targetSize = 1;
        private int currSize = 1;

        public System.Action onFadeInDone { get; set; }
        public System.Action onFadeOutDone { get; set; }

        public GameObject[] nodes;
        public UIPanel maskPanel;

        public GameObject defaultNode;
        public GameObject PanelActivityNode;
        public UITexture LoadingBackground;

        public void Start() {
            ForIPhoneX();
            maskPanel.SetRect(0, 0, 1, 1);
        }

        private void ForIPhoneX() {
            // Integer division, so this is true only when the height is at least twice the width;
            // e.g. 2436/1125 gives 2.
            if (Screen.height / Screen.width >= 2) {
                transform.localScale = new Vector3(0.88f, 0.88f);
            }
        }

        public void StartAnim(int maxLevel, bool eventNodeVisible,int eventMapID) {
            GameObject eventmap = null;

            // Every event picture is hidden, and the one whose name parses to the current event
            // map id is kept for possible display.
            for (int i = PanelActivityNode.transform.childCount - 1; i >= 0; i--) {
                var curr = PanelActivityNode.transform.GetChild(i);

                // Reads the id from ModelInstance's activity config service.
                if (curr.name.ToInt() == ModelInstance.Instance.acitivtyConfigService.currentEventMapId) {
                    eventmap = curr.gameObject;
                }
                curr.gameObject.SetActive(false);
            }
            maskPanel.SetRect(0, 0, 1, 1);
            // Players below level 3 always see the default node, whatever the event state.
            if (maxLevel < 3) {
                ShowDefaultNode();
            } else {
                if (eventNodeVisible) {
                    for (int i = 0; i < nodes.Length; i++) {
                        nodes[i].SetActive(false);
                    }
                    if (eventmap != null) {
                        eventmap.SetActive(true);
                        StopAllCoroutines();
                        StartCoroutine(FadeIn());
                        // Returns early because the fade-in has already been started for the event
                        // picture.
                        return;
                    } else {
                        ShowDefaultNode();
                    }                    
                } else {
                    RandomShow();
                }              
            }

            StopAllCoroutines();
            StartCoroutine(FadeIn());
        }

        private void ShowDefaultNode() {
            for (int i = 0; i < nodes.Length; i++) {
                nodes[i].SetActive(false);
            }
            defaultNode.SetActive(true);
        }

        public void OnDelete() {
            StopAllCoroutines();
            // Unity cannot start a coroutine on an inactive object, so in that case no fade-out
            // runs and onFadeOutDone is not raised.
            if (gameObject.activeInHierarchy) {
                StartCoroutine(FadeOut());
            }
        }

        public void updateLoadingBackgound() {
            // The path ends with the event map id, e.g. "…/loading_event_" followed by 3 for id 3.
            var path = "Backgrounds/Loading/loading_event_" + ModelInstance.Instance.acitivtyConfigService.currentEventMapId;
            LoadingBackground.mainTexture = calmefen.ResourcesEx.LoadResourcesOrLocal<Texture2D>(path);
            for (int i = 0; i < nodes.Length; i++) {
                nodes[i].SetActive(false);
            }
        }

        IEnumerator FadeIn() {
            targetSize = 4000;
            currSize = 1;
            while (targetSize > currSize) {
                currSize = Mathf.Min(targetSize, currSize + step);
                maskPanel.SetRect(0, 0, currSize, currSize);
                yield return new WaitForFixedUpdate();
            }

            if (onFadeInDone != null) {
                onFadeInDone();
            }
        }

        IEnumerator FadeOut() {
            yield return new WaitForSeconds(0.6f);
            targetSize = 1;
            currSize = 4000;
            while (targetSize < currSize) {
                currSize = Mathf.Max(targetSize, currSize - stepOut);
                maskPanel.SetRect(0, 0, currSize, currSize);
                yield return new WaitForFixedUpdate();
            }

            if (onFadeOutDone != null) {
                onFadeOutDone();
            }
        }

        private void SetNodeIndex(int index) {
            if (nodes == null || nodes.Length == 0) {
                return;
            }
            // Shows only the node at index; an index outside the array hides all of them.
            for (int i = 0; i < nodes.Length; i++) {
                nodes[i].SetActive(i == index);
            }
        }

        private void RandomShow() {
            if (nodes == null || nodes.Length == 0) {
                return;
            }
            // The integer overload of Random.Range excludes its upper bound, so index runs from 0
            // to nodes.Length - 1.
            int index = UnityEngine.Random.Range(0, nodes.Length);
            for (int i = 0; i < nodes.Length; i++) {
                nodes[i].SetActive(i == index);
            }
        }
    }
}
