/*
 * Contract for a view that can be mediated: it raises mediate with itself and cleanUp, carries a
 * settable viewId, and reports its Type.
 */
using System;

namespace Alsanor.Strange.Mediators
{
    public interface IMediatableView
    {
        event Action<IMediatableView> mediate;
        event Action cleanUp;

        string viewId { get; set; }

		void Init ();

        void Mediate(IMediatableView view);

        void Remove();

        Type GetViewType();
    }
}
