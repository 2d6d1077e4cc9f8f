/*
 * Copies the texts set by its mediator into labels on Refresh and shows only the icon matching
 * iconIndex. Continue raises onContinue when the UI lock allows it.
 */
using UnityEngine;
using System;

namespace TorreDor
{
    public class EnergyAddedView : WireableView, IEnergyAddedView
    {
        public UILabel titleLabel;
        public UILabel textLabel;
        public UILabel buttonLabel;

        public UISprite[] icons;

        public event Action onContinue;

        public string titleText { private get; set; }
        public string purchaseSuccessfulText { private get; set; }
        public string buttonContinueText { private get; set; }

        public int iconIndex { get; set; }
        public override void Refresh()
        {
            this.titleLabel.text = this.titleText;
            this.textLabel.text = this.purchaseSuccessfulText;
            this.buttonLabel.text = this.buttonContinueText;

            for (int i = 0; i < icons.Length; i++)
            {
                // For example, iconIndex 2 with four icons shows only the third, and an
                // out-of-range index hides them all.
                NGUITools.SetActive(icons[i].gameObject, i == this.iconIndex);
            }
        }

        //output
        public void OnContinue()
        {
            // A false result from LockUI drops the tap; onContinue has no null check, so it needs
            // a subscriber.
            if (!LockUI(0.4f))
                return;

            this.onContinue();
        }
    }
}
