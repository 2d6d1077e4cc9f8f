/*
 * Sign-in source named by Id; Authenticate answers through a handler with a Maybe of Identity,
 * which is empty when no identity results.
 */
using Alsanor.Lambda.Control.Monad;

namespace Alsanor.Services.Identity {

	public delegate void AuthenticationResultHandler(Maybe<Identity> identity);

	public interface IIdentityProvider {

		string Id { get; }

		void Authenticate(AuthenticationResultHandler resultHandler);
	}
}
