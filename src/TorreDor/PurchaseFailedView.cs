/*
 * Purchase-failed screen component: the mediator sets its two texts, Refresh copies them into the
 * inspector-assigned labels, and the retry and close buttons raise events unless LockUI refuses
 * the click.
 */
using System;
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IPurchaseFailedView : IWireableView
    {
        event Action onRetry;
		event Action onClose;
		string titleText { set; }
        string infoText { set; }
    }

    public class PurchaseFailedView : WireableView, IPurchaseFailedView
    {
        public override void Refresh()
        {
            titleLabel.text = titleText;
            infoLabel.text = infoText;
        }

        public event Action onRetry;
		public event Action onClose;

        /// <summary>
        /// Callers can only write these values; only Refresh reads them.
        /// </summary>
        public string titleText { private get; set; }
        public string infoText { private get; set; }
        public UILabel titleLabel; // Initialize titleLabel a reference in the inspector!
        public UILabel infoLabel;
        
        public void OnRetry()
        {
            // When LockUI returns false, the click is dropped and no event is raised.
            if (!LockUI(0.4f)) return;
            onRetry();
        }

        public void OnClose()
        {
            if (!LockUI(0.4f)) return;
			onClose();
        }
    }
}
