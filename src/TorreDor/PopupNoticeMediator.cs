/*
 * Mediates the login notice popup: it fills in the not-show tip and the notices, then handles
 * close and jump. A target starting with "http" opens in the browser and leaves the popup open.
 * Any other target closes the popup and is dispatched as a "!" event. A plain close also shows the
 * next pending login popup.
 */
using UnityEngine;
using Pitaya.Services;

namespace TorreDor
{
    public class PopupNoticeMediator : ManagedMediator<IPopupNoticeView>
    {
        [Inject] public INoticeList noticeList { get; set; }
        [Inject] public IPitayaService pitaya { get; set; }
        [Inject] public IUser user { get; set; }

        protected override void WireUp()
        {
            view.onClose += OnClose;
            view.onNoticeJump += OnNoticeJump;
        }

        protected override void TearDown()
        {
            view.onClose -= OnClose;
            view.onNoticeJump -= OnNoticeJump;
        }

        protected override void OnShow()
        {
            view.SetNotShowTip(localizationService.GetText("notice_not_show_tip"));
            view.SetNoticeList(noticeList, pitaya);
            audioService.Play(AudioId.MenuAppearance, true);
            base.OnShow();
        }

        protected override void OnEsc()
        {
            base.OnEsc();
            view.OnEsc();
        }

        void OnNoticeJump(string target)
        {
            // An empty target does nothing, so the popup stays open.
            if (string.IsNullOrEmpty(target))
            {
                return;
            }
            // The check is by prefix alone, so "https" links open here too.
            if (target.StartsWith("http"))
            {
                Application.OpenURL(target);
                return;
            }
            Close();
            managedViewEvent.Dispatch("!" + target);
        }

        void OnClose()
        {
            Close();
            WorldMapMediator.ShowNextLoginPopup(user, managedViewEvent);
        }

        void Close()
        {
            audioService.Play(AudioId.NeutralButton, true);
            view.PlayHideAnim();
            // The texture goes before the close, which takes the screen (and the view) away when it hides at once.
            view.DestoryTexture();
            managedViewEvent.Dispatch(_screenId + "!Close");
        }
    }
}
