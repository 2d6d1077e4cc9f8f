/*
 * The popup before an event special level: title, subtitle, description, cover picture, the level
 * objectives and the start button with its text. The button handlers raise onStart and onCancel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class EventSpecialLevelView : WireableView, IEventSpecialLevelView
    {
        public event Action onStart;
        public event Action onCancel;

        public UILabel titleLabel;
        public UILabel subTitleLabel;
        public UILabel descriptionLabel;
        public UILabel btnLabel;
        public UITexture cover;

        /// <summary>
        /// One label per objective slot; slots without an objective are hidden.
        /// </summary>
        public List<UILabel> objectiveLabels = new List<UILabel>();

        public string titleText
        {
            set { titleLabel.text = value; }
        }

        public string subTitleText
        {
            set { subTitleLabel.text = value; }
        }

        public string descriptionText
        {
            set { descriptionLabel.text = value; }
        }

        public string btnText
        {
            set { btnLabel.text = value; }
        }

        public Texture coverTex
        {
            set { cover.mainTexture = value; }
        }

        public IList<ObjectiveProgress> progress
        {
            set { ObjectiveLabels.Show(objectiveLabels, value); }
        }

        public void OnStart()
        {
            if (LockUI() && onStart != null)
            {
                onStart();
            }
        }

        public void OnCancel()
        {
            if (LockUI() && onCancel != null)
            {
                onCancel();
            }
        }
    }
}
