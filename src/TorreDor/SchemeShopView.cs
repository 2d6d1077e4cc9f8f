/*
 * Relays the scheme shop's cancel button click as onCancel for its mediator.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class SchemeShopView : WireableView, ISchemeShopView
    {
        public event Action onCancel;

        public void OnCancel()
        {
            onCancel();
        }

    }
}
