/*
 * Outcome types for identity checks: a result code, a handler that receives either a result or a
 * conflict, the kinds of state conflict, and an internal three-state Google Play validation
 * result.
 */
using Alsanor.Lambda.Control.Monad;

namespace Alsanor.Services.Identity {

	public enum IdentityResult {
		NoPrimaryIdentity,
		IdentityUnverified,
		IdentityVerified,
		IdentityVerifiedFirstTime,
		IdentityChanged,
		IdentityChangedToNew,
		IdentityChangedFromNone,
		IdentityLoginFailed,
		IdentityConflict,
		NotAuthenticated
	}

	public delegate void IdentityResultHandler(Either<IdentityResult, IdentityConflict> result);

	public enum ConflictType {
		OldIdStateVsNewIdState,
		OldIdStateVsNewId,
		OldStateVsNewIdState,
		None
	}

	internal enum GooglePlayValidationResult {
		Error,
		Invalid,
		Valid
	}
}
