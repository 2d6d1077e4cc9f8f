/*
 * One row of the notice list in the mail screen. Init shows the notice's title, subtitle, date
 * and "new" mark, with the common text as the row's description; the notice is kept in noticeData.
 * A press on the row opens the notice's detail through the MailView above it.
 */
using UnityEngine;

namespace TorreDor
{
    public class NoticeItem : MonoBehaviour
    {
        public UILabel titleLabel;
        public UILabel subtitleLabel;
        public UILabel descLabel;
        public UILabel dateLabel;
        public GameObject newMark;

        [HideInInspector]
        public INotice noticeData;

        public void Init(INotice notice, string descText)
        {
            noticeData = notice;
            if (titleLabel != null)
            {
                titleLabel.text = notice.title;
            }
            if (subtitleLabel != null)
            {
                subtitleLabel.text = notice.subtitle;
            }
            if (descLabel != null)
            {
                descLabel.text = descText;
            }
            if (dateLabel != null)
            {
                dateLabel.text = DateTimeUtil.GetDateString(notice.date);
            }
            if (newMark != null)
            {
                newMark.SetActive(notice.lable_new == 1);
            }
        }

        public void OnClick()
        {
            MailView mailView = GetComponentInParent<MailView>();
            if (mailView != null && noticeData != null)
            {
                mailView.ShowNoticeDetail(this);
            }
        }
    }
}
