/*
 * The welcome-back popup for a player returning after a long time away: the picture in the
 * interface language (one picture object per language, named by its code) and the close button,
 * which raises onClose (the mediator gives the welcome-back reward then).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class PopupCallBackOldPlayerView : WireableView, IPopupCallBackOldPlayerView
    {
        public event Action onClose;

        /// <summary>
        /// The picture of each language, named by the language code ("jp", "en", "zh_hant").
        /// </summary>
        public List<GameObject> langPics = new List<GameObject>();

        public void SetLangPic(string lang)
        {
            foreach (GameObject pic in langPics)
            {
                NGUITools.SetActive(pic, pic.name == lang);
            }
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
