/*
 * A rate-us prompt view whose write-only properties set four labels and whose two button handlers
 * raise onRateUs or onDecline for the mediator.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TorreDor
{
    public class RateUsView : WireableView, IRateUsView
    {
        /// <summary>
        /// Starts with empty handlers, so a click with no subscriber does not throw.
        /// </summary>
        public event Action onRateUs = () => { };
        public event Action onDecline = () => { };
        public UILabel title;
        public UILabel caption;
        public UILabel rateUs;
        public UILabel decline;

        public string titleText
        {
            set { title.text = value; }
        }

        public string captionText
        {
            set { caption.text = value; }
        }

        public string rateUsText
        {
            set { rateUs.text = value; }
        }

        public string declineText
        {
            set { decline.text = value; }
        }

        public void OnRateUs()
        {
            onRateUs();
        }

        public void OnDecline()
        {
            onDecline();
        }

    }
}
