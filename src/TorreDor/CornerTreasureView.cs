/*
 * The treasure popup of an unlocked map corner (or of the welcome unlock event): its title, its
 * description and its picture, as the mediator sets them; jumpURL keeps the corner's link. The
 * close button (and escape) raise onClose.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class CornerTreasureView : WireableView, ICornerTreasureView
    {
        public event Action onClose;

        public UILabel titleLabel;

        public UILabel descLabel;

        public UISprite picSprite;

        public string jumpURL { get; set; }

        public void SetInfo(string desc, string title, string pic)
        {
            descLabel.text = desc;
            titleLabel.text = title;
            picSprite.spriteName = pic;
        }

        public void OnEsc()
        {
            OnClose();
        }

        public void OnClose()
        {
            if (LockUI() && onClose != null)
            {
                onClose();
            }
        }
    }
}
