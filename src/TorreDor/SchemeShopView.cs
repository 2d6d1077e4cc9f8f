using System;
using UnityEngine;
using UI.Scripts.Views;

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
