/*
 * Internal Twitter contract: initialize with consumer keys, log in or out, then use the current
 * session to request email or compose.
 */
using TwitterKit.Unity;

namespace TwitterKit.Internal
{
	internal interface ITwitter
	{
		void Init(string consumerKey, string consumerSecret);

		void LogIn();

		void LogOut();

		TwitterSession Session();

		void RequestEmail(TwitterSession session);

		void Compose(TwitterSession session, string imageUri, string text, string[] hashtags);
	}
}
