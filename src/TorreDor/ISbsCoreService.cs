
/*
 * Exposes an AuthState, takes two signals through write-only setters, and has a Reset call.
 */
namespace TorreDor
{

    public interface ISbsCoreService
    {
        AuthState state { get; }
        SyncUserSignal syncUser { set; }
        FBLoginOKSignal fbLoginOKSignal { set; }
        void Reset();
    }
}
