/*
 * Boost button view behind IBoostButtonView2 that turns NGUI widgets on and off and sets text and
 * sprites as a mediator pushes state in, with an onEnableRefresh event declared for subscribers.
 */
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public class BoostButtonView2 : MediatableView, IBoostButtonView2
	{
        public event System.Action onEnableRefresh;

        public UILabel buttonLabel;
        public UISprite refillOverlay;
        public GameObject amountBackground;
        public GameObject addBackground;
        public GameObject unlockIcon;
        public GameObject amountOrAddGroup;
        public UISprite icon;
        public UIButton button;

        /// <summary>
        /// Inspector-set slot number, exposed read-only through index.
        /// </summary>
        public int _index;

		public UILabel discountLabel;
        public GameObject timeLimited;
        public bool unlocked
        {
            set
            {
                // The lock icon and the amount-or-add group are always in opposite states.
                NGUITools.SetActive(unlockIcon, !value);
                NGUITools.SetActive(amountOrAddGroup, value);

                button.isEnabled = value;
            }
        }

        public int index { get { return _index; } }

        public bool showDiscount
		{
			set
			{
				discountLabel.gameObject.SetActive(value);
			}
		}

		public string discountRate
		{
            // Public setter with a private getter, so other classes can write the discount text
            // but not read it.
            private get; set;
        }

        public bool showAmount
        {
            set
            {
                NGUITools.SetActive(amountBackground, value);
                NGUITools.SetActive(addBackground, !value);
            }
        }
        public string label
        {
            set
            {
                buttonLabel.text = value;
            }
        }
        public float refillRatio
        {
            set
            {
                // Inverted fill: the overlay is active below 1 with fillAmount 1 - value, so 0
                // shows it full.
                NGUITools.SetActive(refillOverlay.gameObject, value < 1);
                refillOverlay.fillAmount = 1 - value;
            }
        }
        public void SetIcon(string iconstr)
        {
            icon.spriteName = iconstr;
        }
        public void SetTimeLimited(bool limit)
        {
            timeLimited.SetActive(limit);
        }
    }
}
