/*
 * Starts an Async computation on the Unity main thread: it is queued for the main thread's next frame
 * (through the runner Unity3D.Init sets up), or run at once when there is no runner.
 */
namespace Alsanor.ThreadSafe.Async
{
    public static class AsyncExtensions
    {
        public static void StartOnMainThread<T>(this Alsanor.Lambda.Control.Concurrent.Async<T> async)
        {
            if (!Unity3D.QueueOnRunner(() => async.Run()))
            {
                async.Run();
            }
        }
    }
}
