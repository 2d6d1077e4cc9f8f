/*
 * Contract for the mail box screen: its buttons and mail actions as events, the mail list
 * (add, remove, reposition, count), and the empty and network error states.
 */
using System;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IMailView : IWireableView, IMediatableView
    {
        event Action onCancel;
        event Action onMail;
        event Action<string> onReceiveHeartMail;
        event Action<string, string> onSendHeartMail;
        event Action<MailData> onReceiveAwardMail;
        event Action onAll;
        event Action onHide;
        event Action onShow;
        event Action<bool> onEnableMap;
        event Action<MailData> onReceiveFriendAddMail;
        event Action<INotice> onShowNoticeDetail;

        INoticeList noticeList { get; set; }
        IActivityConfig activityConfig { get; set; }
        ILocalizationService localizationService { get; set; }
        IUser user { get; set; }

        void OnEsc();
        void SetClip();
        void RecordPos();
        void SetOneTapBtn(bool visible);
        void AddItem(MailData data, IImageCachingService imageCache, IUser user);
        void RefrushMailNum(int num);
        void RepositionList();
        void RemoveMail(string mid);
        void NetWorkError();
        void MailEmpty();
    }
}
