/*
 * Unity view for the companion prefill panel. It holds the inspector-assigned objects, raises
 * onShow when enabled and onAskFriend from AddFriends, and offers the calls the mediator uses to
 * toggle content blocks and fill helper slots. ResetHelpers is meant to run before AddHelper,
 * because it clears every slot's photo, re-enables its collider and relabels it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class CompanionPrefillView : MediatableView, ICompanionPrefillView
    {
        public Action onShow { get; set; }

        public Action onAskFriend { get; set; }

        public GameObject _lockedInContent;
        public GameObject _notAvailableContent;

        public float prefillPercentage { get; set; }
        
        public UILabel _notAvailableContentText;
        public UILabel _availableContentText;

        public List<GameObject> _helpers;

        private MediatableView _subView;

        public bool FacebookStatusChanged(FacebookState state)
        {
            return false;
        }

        public void ResetHelpers()
        {
            int index = 1;
            foreach (var helper in _helpers)
            {
                helper.GetComponent<Collider>().enabled = true;
                helper.GetComponentInChildren<UI2DSprite>().sprite2D = null;
                // Slot k, counting from 1, reads prefillPercentage × k × 100 followed by a percent
                // sign, so a value of 0.05 gives 5%, 10% and 15% across three slots.
                helper.GetComponentInChildren<UILabel>().text = (prefillPercentage * index * 100).ToString() + "%";
                index++;
            }
        }

        public void AddHelper(int index, Sprite photo)
        {
            // Indexes past the last slot are ignored, so extra helpers are dropped. A filled
            // slot's collider is disabled so it no longer reacts to taps.
            if (index < _helpers.Count)
            {
                _helpers[index].GetComponentInChildren<UI2DSprite>().sprite2D = photo;
                _helpers[index].GetComponent<Collider>().enabled = false;
            }
        }

        public IMediatableView subView => _subView;

        public GameObject lockedInContent => _lockedInContent;

        public string notAvailableText
        {
            set
            {
                _notAvailableContentText.text = value;
            }
        }

        public string availableText
        {
            set
            {
                _availableContentText.text = value;
            }
        }
        public UISprite fakeFriend
        {
            get
            {
                return _fakeFriend;
            }
        }
        
        public UISprite _fakeFriend;

        /// <summary>
        /// Reparents the sub view under this view and zeroes its local position, so it sits at this
        /// view's origin.
        /// </summary>
        public void Refresh()
        {
            if (_subView != null)
            {
                _subView.gameObject.transform.parent = transform;
                _subView.transform.localPosition = Vector3.zero;
            }
        }

        public void AddFriends()
        {
            if (onAskFriend != null)
            {
                onAskFriend();
            }
        }

        void OnEnable()
        {
            // Runs each time the object becomes enabled, which lets the mediator refresh the panel
            // on every showing.
            if (onShow != null)
            {
                onShow.Invoke();
            }
        }

        public void RefreshContentVisbility(bool isLoggedIn, bool prechargeAvailableForThisLevel)
        {
            if (isLoggedIn)
            {
                // When logged in, exactly one of the two blocks is shown, depending on
                // availability. When logged out, both are hidden.
                NGUITools.SetActive(_notAvailableContent, !prechargeAvailableForThisLevel);
                NGUITools.SetActive(lockedInContent, prechargeAvailableForThisLevel);
            }
            else
            {
                NGUITools.SetActive(_notAvailableContent, false);
                NGUITools.SetActive(lockedInContent, false);
            }
        }
    }
}
