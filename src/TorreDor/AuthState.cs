/*
 * Authentication progress of a service: not authenticated, authenticating, or authenticated.
 */
namespace TorreDor
{
    public enum AuthState
    {
        NotAuthenticated = 0,
        Authenticating = 1,
        Authenticated = 2,
    }
}
