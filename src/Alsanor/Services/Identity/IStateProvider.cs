/*
 * Links an identity to a passbook as primary or secondary. Each call returns either a plain result
 * or a conflict that carries a continuation for resolving it.
 */
using Alsanor.Lambda.Control.Monad;

namespace Alsanor.Services.Identity {

	public interface IStateProvider {

		Either<IdentityResult, IdentityConflictWithContinuation> AssociatePrimaryIdentity(PassBook passbook, Identity identity);

		Either<IdentityResult, IdentityConflictWithContinuation> AssociateSecondaryIdentity(PassBook passbook, Identity identity);
	}
}
