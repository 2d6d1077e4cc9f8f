/*
 * Base view contract adding refresh, loading hide and show, UI unlock and a settable orientated
 * view.
 */
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public interface IWireableView : IMediatableView
    {
        IOrientatedView orientatedView { set; }

        void Refresh ();

        void HideWhenLoading();

        void ShowAfterLoading();

        void UnlockUI ();
    }
}
