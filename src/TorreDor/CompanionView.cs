/*
 * The companion panel of the game screen: the charge meter, the button that activates the charged
 * companion, the bubble that describes the skill while it is activated (with its cancel button and,
 * for skills that need no target on the board, a button that fires the skill), the moves left of a
 * running companion and the combo counter. The mediator pushes the companion's state and charge;
 * the button handlers raise activateCompanion, cancelCompanion and activateCompanionSkill.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class CompanionView : WireableView, ICompanionView
    {
        public event Action activateCompanion;
        public event Action cancelCompanion;
        public event Action activateCompanionSkill;

        /// <summary>
        /// The skill block (meter and activate button); hidden on levels below the avatar skill
        /// level.
        /// </summary>
        public GameObject skillGroup;
        public GameObject progressGroup;
        public CompanionProgressView progressView;
        public GameObject activateButton;
        public GameObject readyEffect;

        public GameObject bubble;
        public UILabel bubbleLabel;
        public UISprite bubbleIcon;
        public GameObject cancelButton;
        public GameObject activateSkillButton;

        public GameObject movesGroup;
        public UILabel movesLabel;

        public GameObject comboGroup;
        public UILabel comboLabel;

        private CompanionState _state = CompanionState.None;

        public CompanionProgressView companionProgressView
        {
            get { return progressView; }
        }

        /// <summary>
        /// Moves left of a running companion; shown while the state is Running.
        /// </summary>
        public int movesCount
        {
            set
            {
                movesLabel.text = value.ToString();
                NGUITools.SetActive(movesGroup, _state == CompanionState.Running);
            }
        }

        protected override void Awake()
        {
            NGUITools.SetActive(activateButton, false);
            NGUITools.SetActive(readyEffect, false);
            NGUITools.SetActive(bubble, false);
            NGUITools.SetActive(movesGroup, false);
            NGUITools.SetActive(comboGroup, false);
        }

        public void StartRound()
        {
            // A new round is neither won, lost nor paused, and starts with an empty meter.
            progressView.quiet = false;
            UpdateState(CompanionState.None);
            ShowProgress(true, 0f);
            HideButton();
            ShowBubble(false, "", false, "", false);
            SetCombo(-1);
        }

        public void Show()
        {
            NGUITools.SetActive(gameObject, true);
        }

        public void Hide()
        {
            NGUITools.SetActive(gameObject, false);
        }

        public void ShowProgress(bool vis, float progress)
        {
            NGUITools.SetActive(progressGroup, vis);
            progressView.SetProgress(progress);
        }

        public void ShowButton(bool vis)
        {
            NGUITools.SetActive(activateButton, vis);
        }

        public void HideButton()
        {
            ShowButton(false);
        }

        /// <summary>
        /// isActivable shows the button that fires the skill at once; without it the player picks
        /// the target on the board.
        /// </summary>
        public void ShowBubble(bool vis, string text, bool isCloseVisible, string iconName, bool isActivable)
        {
            NGUITools.SetActive(bubble, vis);
            bubbleLabel.text = text;
            if (!string.IsNullOrEmpty(iconName))
            {
                bubbleIcon.spriteName = iconName;
            }
            NGUITools.SetActive(cancelButton, vis && isCloseVisible);
            NGUITools.SetActive(activateSkillButton, vis && isActivable);
        }

        public void UpdateState(CompanionState state)
        {
            _state = state;
            NGUITools.SetActive(readyEffect, state == CompanionState.Ready || state == CompanionState.FullyCharged);
            if (state != CompanionState.Running)
            {
                NGUITools.SetActive(movesGroup, false);
            }
        }

        public void SetCompanionSkill(bool visible)
        {
            NGUITools.SetActive(skillGroup, visible);
        }

        /// <summary>
        /// num is the cascade count of the move; the counter shows from the second cascade on, and
        /// -1 (end of move) hides it.
        /// </summary>
        public void SetCombo(int num)
        {
            if (num > 1)
            {
                comboLabel.text = num.ToString();
                NGUITools.SetActive(comboGroup, true);
            }
            else
            {
                NGUITools.SetActive(comboGroup, false);
            }
        }

        public void OnActivate()
        {
            if (LockUI() && activateCompanion != null)
            {
                activateCompanion();
            }
        }

        public void OnCancel()
        {
            if (LockUI() && cancelCompanion != null)
            {
                cancelCompanion();
            }
        }

        public void OnActivateSkill()
        {
            if (LockUI() && activateCompanionSkill != null)
            {
                activateCompanionSkill();
            }
        }
    }
}
