/*
 * The popup for an event special level already won: title, subtitle, description, cover picture
 * and the level objectives. The quit button raises onQuit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class EventSpecialVictoryView : WireableView, IEventSpecialVictoryView
    {
        public event Action onQuit;

        public UILabel titleLabel;
        public UILabel subTitleLabel;
        public UILabel descriptionLabel;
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

        public Texture coverTex
        {
            set { cover.mainTexture = value; }
        }

        public IList<ObjectiveProgress> progress
        {
            set { ObjectiveLabels.Show(objectiveLabels, value); }
        }

        public void OnQuit()
        {
            if (LockUI() && onQuit != null)
            {
                onQuit();
            }
        }
    }
}
