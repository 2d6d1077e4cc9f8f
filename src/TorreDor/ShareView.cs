/*
 * Share screen view that holds the invite reward lists and the award slot components they are
 * drawn into. Refresh copies each reward into the slot with the same index and clears its dirty
 * flag, but only after isInviteDataOK is set. Remove clears both flags, so the next showing waits
 * for data again. Button handlers lock the UI and raise their event through a delayed coroutine,
 * while award clicks pass the clicked slot's index straight to their event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class ShareView : WireableView, IShareView
    {
        public event Action onCancel;

        public event Action<int> onGetLevelAward;
        public event Action<int> onGetNumAward;

        public event Action onFaceBook;

        public event Action onLine;

        public event Action onTwitter;

        public event Action onMessage;

        public event Action onRank;

        public string progressText { get; set; }

        public float progress { get; set; }

        public List<ShareAward> friendNumAward
        {
            get
            {
                return _friendNumAward;
            }
        }

        public List<ShareAward> friendLevelAward
        {
            get
            {
                return _friendLevelAward;
            }
        }

        /// <summary>
        /// 完成转圈的数据初始化
        /// </summary>
        private bool _isInviteDataOK = false;
        public bool isInviteDataOK
        {
            get
            {
                return _isInviteDataOK;
            }
            set
            {
                _isInviteDataOK = value;
            }
        }

        public ShareAwardView[] levelAwards;

        public ShareAwardView[] numAwards;

        private List<ShareAward> _friendNumAward = new List<ShareAward>();

        private List<ShareAward> _friendLevelAward = new List<ShareAward>();

        bool isShow = false;
        //刷新界面
        public override void Refresh()
        {
            isShow = true;
            // Because isShow was just set, only isInviteDataOK can stop the refresh here.
            if (!isInviteDataOK || !isShow)
            {
                return;
            }
            // Rewards beyond the slot count are skipped. With five level rewards and three slots,
            // slots 0 to 2 are filled, and rewards 3 and 4 keep their dirty flag.
            for (int i = 0; i < friendLevelAward.Count; ++i)
            {
                if (i < levelAwards.Length)
                {
                    levelAwards[i].Set(friendLevelAward[i], i);
                    friendLevelAward[i].isDirty = false;
                }
            }
            for (int i = 0; i < friendNumAward.Count; ++i)
            {
                if (i < numAwards.Length)
                {
                    numAwards[i].Set(friendNumAward[i], i);
                    friendNumAward[i].isDirty = false;
                }
            }
        }

        public override void Remove()
        {
            isShow = false;
            // Resetting the data flag makes Refresh do nothing until new invite data is marked
            // ready.
            isInviteDataOK = false;
        }
        
        public void OnCancel()
        {
            // When LockUI returns false, the click is dropped; otherwise onCancel is raised
            // through a coroutine after a 0.2 delay.
            if (!LockUI(0.4f))
            {
                return;
            }
            StartCoroutine(DelayInvoke(onCancel, 0.2f));
        }

        /// <summary>
        /// Raises onGetLevelAward with the index stored on the clicked slot, and does nothing when
        /// no handler is attached.
        /// </summary>
        public void OnClickLevelAward(ShareAwardView awardView)
        {
            int index = awardView.index;
            if (onGetLevelAward != null) onGetLevelAward(index);
        }
        
        public void OnClidkNumAward(ShareAwardView awardView)
        {
            int index = awardView.index;
            if (onGetNumAward != null) onGetNumAward(index);
        }

        public void OnFaceBook()
        {
            if (!LockUI(0.4f))
            {
                return;
            }
            StartCoroutine(DelayInvoke(onFaceBook, 0.2f));
        }

        public void OnLine()
        {
            if (!LockUI(0.4f))
            {
                return;
            }
            StartCoroutine(DelayInvoke(onLine, 0.2f));
        }

        public void OnTwitter()
        {
            if (!LockUI(0.4f))
            {
                return;
            }
            StartCoroutine(DelayInvoke(onTwitter, 0.2f));
        }

        public void OnMessage()
        {
        }


        public void OnRank()
        {
            if (!LockUI(0.4f))
            {
                return;
            }
            StartCoroutine(DelayInvoke(onRank, 0.2f));
        }
    }
}
