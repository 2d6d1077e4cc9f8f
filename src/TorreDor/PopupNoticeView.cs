/*
 * The notice popup shown at login: the notices that pop up (one page each, in their order) with
 * title, text and picture, a jump button for a notice with a jump target, and the "don't show
 * again" toggle. Closing with the toggle on keeps the shown notices in the skip list the notice
 * list reads ("POPUP_NOTICE_2": time as binary, id, ...), so they do not pop up again for the
 * settings' skip time. The close button (and escape) raise onClose, the jump button onNoticeJump.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pitaya.Services;
using UnityEngine;

namespace TorreDor
{
    public class PopupNoticeView : WireableView, IPopupNoticeView
    {
        private const string SKIP_KEY = "POPUP_NOTICE_2";

        public event Action onClose;
        public event Action<string> onNoticeJump;

        public UILabel titleLabel;
        public UILabel contentLabel;
        public UITexture picTexture;
        public GameObject jumpButton;
        public GameObject nextButton;
        public UIToggle notShowToggle;
        public UILabel notShowTipLabel;
        public Animator animator;

        private List<INotice> _notices = new List<INotice>();
        private int _page;
        private IPitayaService _pitaya;

        public void SetNotShowTip(string tip)
        {
            notShowTipLabel.text = tip;
        }

        public void SetNoticeList(INoticeList noticeList, IPitayaService pitayaService)
        {
            _pitaya = pitayaService;
            _notices = noticeList.GetAvailableNotice().Where(notice => notice.pop_up).OrderBy(notice => notice.order).ToList();
            notShowToggle.value = false;
            ShowPage(0);
        }

        private void ShowPage(int page)
        {
            _page = page;
            DestoryTexture();
            INotice notice = page < _notices.Count ? _notices[page] : null;
            titleLabel.text = notice == null ? "" : notice.title;
            contentLabel.text = notice == null ? "" : notice.content;
            NGUITools.SetActive(jumpButton, notice != null && !string.IsNullOrEmpty(notice.jump_url));
            NGUITools.SetActive(nextButton, page + 1 < _notices.Count);
            if (notice != null && !string.IsNullOrEmpty(notice.pic_url))
            {
                string local = System.IO.Path.Combine(Application.persistentDataPath, notice.pic_name ?? "");
                _pitaya.loadTextureFile(local, notice.pic_url, texture => picTexture.mainTexture = texture, null);
            }
        }

        public void OnNext()
        {
            if (_page + 1 < _notices.Count)
            {
                ShowPage(_page + 1);
            }
        }

        public void OnJump()
        {
            if (_page < _notices.Count && LockUI() && onNoticeJump != null)
            {
                KeepSkipped();
                onNoticeJump(_notices[_page].jump_url);
            }
        }

        public void OnEsc()
        {
            OnClose();
        }

        public void OnClose()
        {
            if (LockUI() && onClose != null)
            {
                KeepSkipped();
                onClose();
            }
        }

        public void PlayHideAnim()
        {
            animator.SetTrigger("Hide");
        }

        public void DestoryTexture()
        {
            if (picTexture.mainTexture != null)
            {
                Destroy(picTexture.mainTexture);
                picTexture.mainTexture = null;
            }
        }

        private void KeepSkipped()
        {
            if (!notShowToggle.value || _notices.Count == 0)
            {
                return;
            }
            string now = _pitaya.nowDate.ToBinary().ToString();
            string data = PlayerPrefs.GetString(SKIP_KEY, "");
            foreach (INotice notice in _notices)
            {
                data += (data == "" ? "" : ",") + now + "," + notice.id;
            }
            PlayerPrefs.SetString(SKIP_KEY, data);
            PlayerPrefs.Save();
        }
    }
}
