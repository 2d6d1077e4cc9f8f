/*
 * The popup of pictures an event map or a long challenge queues when its areas are completed
 * (UIState.popupComplete.prefixPic): one picture at a time, in the interface language's version
 * ("name_" + language), from the first on once the mediator hands over the screen stack (its last
 * call on showing). The close button shows the next picture; after the last one the queue is
 * emptied and onClose raised, and on the event map the corner animation that waited for the
 * popup runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorreDor
{
    public class PopupCompleteView : WireableView, IPopupCompleteView
    {
        public event Action onClose;

        public UITexture picTexture;

        private string _lang = "";
        private List<string> _uiState = new List<string>();
        private int _page;

        public void SetLang(string lang)
        {
            _lang = lang;
        }

        public void SetUiState(List<string> state)
        {
            _uiState = state;
            ShowPage(0);
        }

        private void ShowPage(int page)
        {
            _page = page;
            List<string> pics = ModelInstance.Instance.uIState.popupComplete.prefixPic;
            if (page < pics.Count)
            {
                NGUITools.LoadNGUITexture(string.IsNullOrEmpty(_lang) ? pics[page] : pics[page] + "_" + _lang, picTexture);
            }
        }

        public void OnClose()
        {
            if (!LockUI())
            {
                return;
            }
            UIState.PopupComplete popup = ModelInstance.Instance.uIState.popupComplete;
            if (_page + 1 < popup.prefixPic.Count)
            {
                ShowPage(_page + 1);
                return;
            }
            popup.prefixPic.Clear();
            if (onClose != null)
            {
                onClose();
            }
            if (_uiState.Contains("EventWorldMap"))
            {
                popup.ShowEventCorner();
            }
        }
    }
}
