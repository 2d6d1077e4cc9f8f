/*
 * The newcomers' activity popup. It only shows its art and texts; the close button raises onClose.
 */
using System;

namespace TorreDor
{
    public class NewBieActivityView : WireableView, INewBieActivityView
    {
        public event Action onClose;

        public UILabel titleLabel;
        public UILabel descLabel;

        public void OnClose()
        {
            if (LockUI() && onClose != null)
            {
                onClose();
            }
        }
    }
}
