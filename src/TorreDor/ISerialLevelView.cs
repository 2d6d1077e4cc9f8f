/*
 * Serial level view with start and cancel events, and write-only description, cover Texture, level
 * index and all-clear flag. It receives progress through IObjectivesView.
 */
using System;
using Alsanor.Foundation;
using Alsanor.Strange.Mediators;
using UnityEngine;

namespace TorreDor
{
    public interface ISerialLevelView : IWireableView, IMediatableView, IObjectivesView
    {
        event Action onStart;
        event Action onCancel;

        string descriptionText { set; }

        Texture coverTex { set; }

        int levelIndex { set; }

        bool isAllClear { set; }

        void OnEsc();
    } 
}
