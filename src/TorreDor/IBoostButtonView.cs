/*
 * Contract for one boost button with a read-only index; the other members are write-only display
 * inputs for amount, label, refill ratio, lock state, icon, discount and a time-limited flag.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IBoostButtonView : IMediatableView
    {
        int index { get; }
        bool showAmount { set; }
        string label { set; }
        float refillRatio { set; }
        bool unlocked { set; }
        void SetIcon(string icon);

        bool showDiscount { set; }
        string discountRate { set; }
        void SetTimeLimited(bool limite);
    }
}
