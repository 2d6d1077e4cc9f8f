/*
 * Facebook login progress: logged out, logging in or logged in.
 */
namespace TorreDor
{
    public enum FacebookState
    {
        LoggedOut = 0,
        LoggingIn = 1,
        LoggedIn = 2,
        Loading = 3,
        NotInit = 4,
    }
}
