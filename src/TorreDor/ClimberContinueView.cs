/*
 * Shows the failed-level continue popup: title, price or "Free", objective icons and a Spine
 * character animation. Refresh creates the animation from a prefab each time, holds it frozen on
 * "down" for a second, then plays it with "loop" queued behind. Remove destroys it again. The
 * buttons lock the UI and raise onBuyContinue or onContinue after a 0.2 s delay. Restart plays
 * "retry" and raises onResumeGame 1.5 s later.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Pitaya;
using System.Collections;

namespace TorreDor {
    public class ClimberContinueView : WireableView, IClimberContinueView {
        public event System.Action onBuyContinue;
        public event System.Action onContinue;
        public event System.Action onResumeGame;
        public string titleText { get; set; }

        public UILabel titleLabel;
        public UILabel priceLabel;
        public ObjectiveCollectionView objectiveIconContainer;
        public UISprite discountSprite;
        public float boostIconOffset;

        /// <summary>
        /// Created in Refresh and destroyed in Remove; null between the two, which
        /// PlayFailAnimation and DelayRestart check for.
        /// </summary>
        private Spine.Unity.SkeletonAnimation continueAni;
        public Transform animContainer;

        public void OnEsc() {
            OnContinue();
        }

        public override void Remove() {
            if (continueAni != null) {
                NGUITools.DestroyImmediate(continueAni.gameObject);
                continueAni = null;
            }
        }

        public override void Refresh() {
            titleLabel.text = titleText;
            var prefab = PrefabAssetPath.GetInstance("Prefabs/UI/Spine_Prefab/continue", animContainer);
            prefab.SetActive(true);
            continueAni = prefab.GetComponent<Spine.Unity.SkeletonAnimation>();
            // A time scale of 0 holds the first frame of "down" until PlayFailAnimation runs a
            // second later.
            continueAni.timeScale = 0;
            continueAni.state.SetAnimation(0, "down", false);
            // Called by name, so renaming PlayFailAnimation breaks this delayed call.
            Invoke("PlayFailAnimation", 1f);
        }

        private void PlayFailAnimation() {
            if (continueAni != null) {
                continueAni.timeScale = 1;
                // "loop" is queued after "down" with a 1.4 s delay and repeats from then on.
                continueAni.state.AddAnimation(0, "loop", true, 1.4f);
            }
        }

        public void Init(IList<ObjectiveProgress> progress) {
            objectiveIconContainer.InitIcons(progress, false);
        }

        private void SetStars(UIWidget stars, float offset) {
            var pos = stars.transform.localPosition;
            // Only x is replaced; y and z keep their current values.
            pos.x = offset;
            stars.transform.localPosition = pos;
        }

        public void SetPrice(int price, bool isDiscount) {
            if (price == 0) {
                priceLabel.text = "Free";
            } else {
                priceLabel.text = price.ToString();
            }
            discountSprite.gameObject.SetActive(isDiscount);
        }

        public void OnContinue() {
            // Nothing happens while the popup is inactive, because a coroutine cannot be started
            // on an inactive object.
            if (onContinue != null && gameObject.activeInHierarchy) {
                NGUIMask.CurrentInstance.LockUI(2f);
                StartCoroutine(DelayInvoke(onContinue, 0.2f));
            }
        }

        public void Restart() {
            // The 3 s lock covers the 1.5 s retry wait below, so no button can be pressed before
            // the game resumes.
            NGUIMask.CurrentInstance.LockUI(3f);
            StartCoroutine(DelayRestart());
        }

        IEnumerator DelayRestart() {
            if (continueAni != null && continueAni.gameObject.activeInHierarchy && continueAni.state != null) {
                continueAni.state.SetAnimation(0, "retry", false);
            }
            yield return new WaitForSeconds(1.5f);

            onResumeGame();
        }

        private void OnDestroy() {
            ResourcesReloadManager.RemoveAllGafMovies(gameObject);
        }

        public void OnBuyContinue() {
            if (onBuyContinue != null) {
                NGUIMask.CurrentInstance.LockUI(2f);
                StartCoroutine(DelayInvoke(onBuyContinue, 0.2f));
            }
        }

    }

}
