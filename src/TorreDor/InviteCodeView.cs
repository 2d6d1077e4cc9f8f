/*
 * Collects an invite code and raises events for it. Refresh empties the input, and submit and
 * cancel taps are ignored while LockUI returns false.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class InviteCodeView : WireableView, IInviteCodeView
    {
        public event Action onCancel;
        public event Action<string> onInviteCode;
        public UILabel codeLabel;
        public UIInput codeInput;

        public override void Refresh()
        {
            base.Refresh();
            codeInput.value = "";
        }

        public void OnCancel()
        {
            if (!LockUI(0.4f)) 
                return;

            StartCoroutine(DelayInvoke(onCancel, 0.2f));
        }

        public void OnEsc()
        {
            // Back skips the LockUI check, so it always raises onCancel after the 0.2f delay.
            StartCoroutine(DelayInvoke(onCancel, 0.2f));
        }

        public void OnInviteCode()
        {
            if (!LockUI(0.4f)) return;
            if (onInviteCode != null)
            {
                onInviteCode(codeInput.value);
            }
        }
    }
}
