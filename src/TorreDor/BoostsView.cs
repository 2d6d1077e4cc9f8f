/*
 * Boost bar view that turns a tapped slot button into a slot number and a UI-root position for
 * activateBoost.
 */
using UnityEngine;
using System;
using System.Collections;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class BoostsView : MediatableView, IBoostsView
    {
        /// <summary>
        /// Starts with an empty handler so it can be raised with no subscribers.
        /// </summary>
        public event Action<int,int,int> activateBoost = (a,b,c) => { };

        public UIWidget bubble;
        public bool visible
        {
            set
            {
                NGUITools.SetActive(gameObject, value);
            }
        }
        public UIButton acceptButton;

        public void TriggerBoost(GameObject obj)
        {
            NGUIMask.CurrentInstance.LockUI(0.6f);

            Transform myUIRoot = NGUITools.GetRoot(obj.gameObject).transform;

            Vector3 uIRootPos = myUIRoot.position;
            Vector3 tilePos = obj.transform.position;

            // World offset from the UI root divided by its scale, then truncated: a tile 2 units
            // right of the root at scale 0.0025 gives x 800.
            float x = (tilePos.x - uIRootPos.x) / myUIRoot.localScale.x;
            float y = (tilePos.y - uIRootPos.y) / myUIRoot.localScale.y;
            // The button's GameObject name must be the slot number; a non-numeric name makes
            // Int32.Parse throw.
            int i = Int32.Parse(obj.name);
            activateBoost((int)x, (int)y, i);
        }
        public void ShowBubble(bool visible)
        {
            NGUITools.SetActive(bubble.gameObject, visible);
        }
        public void ActivateAcceptButton(bool isActive)
        {
            acceptButton.isEnabled = isActive;
        }

        protected bool LockUI(float delayTime = 1)
        {
            // StartCoroutine cannot run on an inactive object, so the flag is reset and no lock is
            // taken.
            if (!gameObject.activeInHierarchy)
            {
                _isAcceptInput = true;
                return false;
            }

            if (_isAcceptInput)
            {
                _isAcceptInput = false;
                StartCoroutine(DelayUnlockUI(delayTime));
                return true;
            }

            return false;
        }

        bool _isAcceptInput = true;

        IEnumerator DelayUnlockUI(float lockTime)
        {
            yield return new WaitForSeconds(lockTime);
            _isAcceptInput = true;
        }
    }
}
