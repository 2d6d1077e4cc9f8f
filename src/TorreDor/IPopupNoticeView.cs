/*
 * Notice popup fed an INoticeList and a service. It raises onClose, and onNoticeJump with a
 * string. It also exposes hide animation and DestoryTexture calls.
 */
using System;
using Alsanor.Foundation;
using Alsanor.Foundation.Json;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public interface IPopupNoticeView : IWireableView, IMediatableView
	{
		event Action onClose;
        event Action<string> onNoticeJump;
        void SetNotShowTip(string tip);
        void SetNoticeList(INoticeList noticeList, Pitaya.Services.IPitayaService pitayaService);

        void OnEsc();
        void PlayHideAnim();
        void DestoryTexture();
    }
}
