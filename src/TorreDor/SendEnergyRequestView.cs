/*
 * The energy request popup: its cancel button (and escape) raise onCancel, which closes it.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class SendEnergyRequestView : WireableView, ISendEnergyRequestView
    {
        public event Action onCancel;

        public void OnCancel()
        {
            if (!LockUI(0.4f))
            {
                return;
            }
            StartCoroutine(DelayInvoke(onCancel, 0.2f));
        }
    }
}
