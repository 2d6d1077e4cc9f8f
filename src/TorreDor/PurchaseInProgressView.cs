/*
 * The notice shown while a store purchase runs: one line of text, set by the mediator. It has no
 * buttons; the purchase's end moves the flow on.
 */
using UnityEngine;

namespace TorreDor
{
    public class PurchaseInProgressView : WireableView, IPurchaseInProgressView
    {
        public UILabel infoLabel;

        public string infoText
        {
            set { infoLabel.text = value; }
        }
    }
}
