/*
 * Stores the popup's texts and copies them onto their labels only when Refresh runs, so callers
 * set every text first and then call Refresh. The handler methods turn presses into the view's
 * events.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class AddLivesView : WireableView, IAddLivesView
    {
        /// <summary>
        /// Setting a text does not change the screen; the label keeps its old value until the next
        /// Refresh.
        /// </summary>
        public string titleText { private get; set; }
        public string buyLivesText { private get; set; }
        public string buttonBuyLivesText { private get; set; }
        public string refillLivesPriceText { private get; set; }
        public string askFriendsText { private get; set; }
        public string buttonAskFriendsText { private get; set; }
        public string nextLifeInText { private get; set; }
        public string nextLifeTimeText { private get; set; }
        public event Action onCancel;
        public event Action onBuyLives;
        public event Action onAskFriends;
        public UILabel titleLabel;
        public UILabel buyLivesTextLabel;
        public UILabel buyLivesButtonLabel;
        public UILabel refillLivesPriceLabel;
        public UILabel askFriendsTextLabel;
        public UILabel askFriendsButtonLabel;
        public UILabel nextLifeInTextLabel;
        public UILabel nextLifeTimeTextLabel;

        public UIButton buyLivesButton;
        /// <summary>
        /// Applied to the button at once rather than in Refresh, so buyLivesButton must already be
        /// assigned.
        /// </summary>
        public bool buyLivesEnabled {
            set {
                buyLivesButton.isEnabled = value;
            }
        }

        /// <summary>
        /// Overwrites every label on each call, so a text that was never set is passed on as null.
        /// </summary>
        public override void Refresh()
        {
            titleLabel.text = titleText;
            buyLivesTextLabel.text = buyLivesText;
            buyLivesButtonLabel.text = buttonBuyLivesText;
            askFriendsTextLabel.text = askFriendsText;
            askFriendsButtonLabel.text = buttonAskFriendsText;
            nextLifeInTextLabel.text = nextLifeInText;
            nextLifeTimeTextLabel.text = nextLifeTimeText;
            refillLivesPriceLabel.text = refillLivesPriceText;
        }

        /// <summary>
        /// Here and below the event is invoked with no null check, so a handler must be subscribed
        /// first.
        /// </summary>
        public void OnCancel()
        {
            onCancel();
        }

        public void OnBuyLives()
        {
            onBuyLives();
        }

        public void OnAskFriends()
        {
            onAskFriends();
        }
    }
}
