/*
 * Boost-unlocked screen whose write-only properties push text into its labels and choose which
 * info icon is visible; a continue action is passed on to subscribers through onContinue.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class BoostUnlockedView : WireableView, IBoostUnlockedView
    {
        [SerializeField]
        UILabel titleLabel;

        [SerializeField]
        UILabel subtitleLabel;

        [SerializeField]
        UILabel infoLabel;

        [SerializeField]
        UILabel buttonTextLabel;

        [SerializeField]
        GameObject[] infoIcons;

        public string title { set { titleLabel.text = value; }}
        public string subtitle { set { subtitleLabel.text = value; }}
        public string info { set { infoLabel.text = value; } }
        public string buttonText { set { buttonTextLabel.text = value; } }
        public int infoIconIndex
        { 
            set
            {
                // Only the icon whose index equals value stays active: value 1 with three icons
                // shows infoIcons[1], and any out-of-range value hides all of them.
                for(int i = 0; i < infoIcons.Length; i++)
                {
                    NGUITools.SetActive(infoIcons [i], i == value);
                }
            } 
        }

        public event Action onContinue;

        public void OnContinue()
        {
            onContinue();
        }
    }
}
