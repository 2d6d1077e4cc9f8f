/*
 * Turns share button clicks into onSNSSelect calls that carry one of the network name constants,
 * which the mediator compares against to pick the network. Every share button first locks the UI
 * for 0.4. Cancel raises onCancel through a coroutine delayed by 0.2.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TorreDor
{
    public class SNSSelectSpecificView : WireableView, ISNSSelectSpecificView
    {
        public event Action onCancel;

		/// <summary>
		/// The mediator matches selections against these same fields, so the values only need to
		/// stay consistent with each other.
		/// </summary>
		public static string SHARE_FACEBOOK = "Facebook";
		public static string SHARE_LINE = "Line";
		public static string SHARE_TWITTER = "Twitter";
        public static string SHARE_INSTGRAM = "Instgram";

        public event Action<string> onSNSSelect;

        public void OnCancel()
        {
            NGUIMask.CurrentInstance.LockUI(0.4f);
            StartCoroutine(DelayInvoke(onCancel, 0.2f));
        }
        public void ShareFacebook()
        {
			NGUIMask.CurrentInstance.LockUI(0.4f);
			onSNSSelect(SHARE_FACEBOOK);
		}

		public void ShareInstgram()
		{
			NGUIMask.CurrentInstance.LockUI(0.4f);
			onSNSSelect(SHARE_INSTGRAM);
		}
		public void ShareLine()
        {
			NGUIMask.CurrentInstance.LockUI(0.4f);
			onSNSSelect(SHARE_LINE);
        }

        public void ShareTwitter()
        {
            NGUIMask.CurrentInstance.LockUI(0.4f);
            onSNSSelect(SHARE_TWITTER);
        }
    }
}
