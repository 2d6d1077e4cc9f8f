// Stands in for StrangeIoC's framework API (strange.framework.api): the binder marker and the instance provider
// that the injection binder implements.
using System;

namespace strange.framework.api
{
    // Something that holds bindings: the binders and the contexts (IHex4Context names it as a base).
    public interface IBinder
    {
    }

    public interface IInstanceProvider
    {
        T GetInstance<T>();
        object GetInstance(Type key);
    }
}
