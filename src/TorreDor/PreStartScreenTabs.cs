/*
 * Makes two NGUI toggles behave as a pair of exclusive tabs that swap which content panel is
 * shown: the left tab shows the prefill view, the right tab shows the Facebook container. OnEnable
 * copies the title texts into the labels, subscribes the toggle handlers and syncs the panels.
 * OnDisable removes those handlers. The public methods select a tab or hide both tabs from
 * outside.
 */
using UnityEngine;

namespace TorreDor
{
    public class PreStartScreenTabs : MonoBehaviour
    {
        public UIToggle leftToggle;
        public UIToggle rightToggle;

        public UILabel prechargeLabelActive;
        public UILabel prechargeLabelInactive;

        public UILabel highscoreLabelActive;
        public UILabel highscoreLabelInactive;

        public UIWidget tabBackground;

        public FacebookContainerView fbContainer;
        public CompanionPrefillView prefillContent;

        /// <summary>
        /// Only OnEnable reads this, so it must be set before the component is enabled; a later
        /// change reaches the labels only on the next enable.
        /// </summary>
        public string prechargeTitleText
        {
            private get;

            set;
        }

        public string highscoreTitleText
        {
            private get;

            set;
        }

        void OnDisable()
        {
            EventDelegate.Remove(leftToggle.onChange,OnLeftToggle);
            EventDelegate.Remove(rightToggle.onChange,OnRightToggle);
        }

        void OnEnable()
        {
            // Each title goes to both its active and inactive label, so the tab text stays the
            // same whichever state is shown.
            prechargeLabelActive.text = prechargeLabelInactive.text = prechargeTitleText;
            highscoreLabelActive.text = highscoreLabelInactive.text = highscoreTitleText;

            EventDelegate.Add(leftToggle.onChange, OnLeftToggle);
            EventDelegate.Add(rightToggle.onChange, OnRightToggle);

            // Syncs the panels with the toggles' current values without waiting for a change
            // event.
            OnToggleChanged();
        }

        /// <summary>
        /// Only the left value is checked, so any state with it off, including both off, shows the
        /// Facebook container.
        /// </summary>
        void OnToggleChanged()
        {
            if(leftToggle.value)
            {
                NGUITools.SetActive(fbContainer.gameObject,false);
                NGUITools.SetActive(prefillContent.gameObject,true);
            }
            else
            {
                NGUITools.SetActive(fbContainer.gameObject,true);
                NGUITools.SetActive(prefillContent.gameObject,false);
            }
        }

        void OnLeftToggle()
        {
            // The tab that turns on loses its collider so it cannot be clicked off, and the other
            // tab becomes clickable and is cleared.
            if(leftToggle.value)
            {
                leftToggle.GetComponent<Collider>().enabled = false;
                rightToggle.GetComponent<Collider>().enabled = true;
                rightToggle.value = false;
            }

            OnToggleChanged();
        }

        void OnRightToggle()
        {
            if(rightToggle.value)
            {
                rightToggle.GetComponent<Collider>().enabled = false;
                leftToggle.GetComponent<Collider>().enabled = true;
                leftToggle.value = false;
            }

            OnToggleChanged();
        }

        public void SetRechargeTabVisibility(bool visible)
        {
            NGUITools.SetActive(leftToggle.gameObject,visible);
            NGUITools.SetActive(rightToggle.gameObject,visible);

            // Hiding the tabs makes the background taller, 630 instead of 538.
            if(visible)
            {
                tabBackground.height = 538;
            }
            else
            {
                tabBackground.height = 630;
            }
        }

        public void SetHighscoreTabActive()
        {
            // The handler is called directly after both values are set, so colliders and panels
            // follow the new selection.
            rightToggle.value = true;
            leftToggle.value = false;

            OnRightToggle();
        }

        public void SetRechargeTabActive()
        {
            rightToggle.value = false;
            leftToggle.value = true;

            OnLeftToggle();
        }
    }
}
