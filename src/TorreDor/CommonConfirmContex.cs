/*
 * Mutable bag of the labels, callbacks, icons and flags used to build a confirm dialog, meant to
 * be refilled for each use. Reset clears most fields back to empty values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class CommonConfirmContex : ICommonConfirm
    {
        public String descLabel
        {
            get; set;
        }
        public String btnLabel
        {
            get; set;
        }
        public String cancleBtnLabel
        {
            get; set;
        }
        public String titleLabel
        {
            get; set;
        }
        public Action callback
        {
            get; set;
        }
        public Action cancleCallBack
        {
            get; set;
        }
        public string icon
        {
            get; set;
        }
        public string shopIcon
        {
            get; set;
        }
        public string collectIconStr
        {
            get; set;
        }
        public int num
        {
            get; set;
        }
        public Sprite profile
        {
            get; set;
        }
        public int state
        {
            get; set;
        }
        public bool showCloseBtn
        {
            get; set;
        }
        public bool isExist
        {
            get; set;
        }

        public string imageTextureName
        {
            get; set;
        }

        /// <summary>
        /// The setter swaps in the caller's dictionary. Reset later clears that same instance, and
        /// a null value here would make Reset throw NullReferenceException.
        /// </summary>
        public Dictionary<string, int> mailRewardIcons
        {
            get
            {
                return _mailRewardIcons;
            }
            set
            {
                _mailRewardIcons = value;
            }
        }

        private Dictionary<string, int> _mailRewardIcons = new Dictionary<string, int>();

        /// <summary>
        /// Leaves state and isExist unchanged. Text fields become "" rather than null. The reward
        /// dictionary is cleared in place rather than replaced.
        /// </summary>
        public void Reset()
        {
            callback = null;
            cancleCallBack = null;
            descLabel = "";
            btnLabel = "";
            titleLabel = "";
            icon = "";
            shopIcon = "";
            collectIconStr = "";
            num = 0;
            cancleBtnLabel = "";
            profile = null;
            showCloseBtn = false;
            imageTextureName = "";
            mailRewardIcons.Clear();
        }

    }
}
