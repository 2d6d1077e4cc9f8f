/*
 * One entry of the app link activity screen: the entry's banner (a Japanese one where the region
 * asks for it) and the button that enters it, which calls back with the entry's id.
 */
using System;
using UnityEngine;

namespace TorreDor
{
    public class AppLinkActivityItem : MonoBehaviour
    {
        /// <summary>
        /// Resources folder of the entry banners, named by entry id ("_jp" added for Japanese).
        /// </summary>
        private const string BANNER_PATH = "AppLink/";

        public UITexture banner;
        public UILabel idLabel;

        private int _id;
        private Action<int> _onEnter;

        public void Set(AppLinkConfig config, bool isJp, Action<int> onEnter)
        {
            _id = config.id;
            _onEnter = onEnter;
            idLabel.text = config.id.ToString();
            NGUITools.LoadNGUITexture(BANNER_PATH + config.id + (isJp ? "_jp" : ""), banner);
        }

        public void OnEnter()
        {
            if (_onEnter != null)
            {
                _onEnter(_id);
            }
        }
    }
}
