/*
 * Declares sign-in control. loginState uses the LoginState type nested in the concrete
 * SocialIdentityService, which ties this interface to that class.
 */
namespace TorreDor
{
    public interface ISocialIdentityService
    {
        bool active { get; set; }
        SocialIdentityService.LoginState loginState { get; }

		void FetchIdConflictData(string sbsUserId);
		void ForceValidateIdentities();

		void SignIn();
		void SignOut();

		void SaveDenyLogin();

		bool IsDenyLogin();
	    bool IsLoggedIn();
		bool IsFirstLogIn();
    }
}
