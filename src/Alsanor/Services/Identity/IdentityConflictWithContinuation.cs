using System;
using Alsanor.Lambda.Control.Monad;
using Alsanor.Lambda.Data;

namespace Alsanor.Services.Identity
{
    public sealed class IdentityConflictWithContinuation
    {
        /// <summary>
        /// Defines the conflict between two user accounts.
        /// </summary>
        internal readonly ConflictType ConflictType;

        /// <summary>
        /// Binds a decision - proceed with new Passport or dismiss the new Passport - to the state provider.
        /// </summary>
        internal readonly Func<bool, Either<IdentityResult, IdentityConflictWithContinuation>> ContinueWithDecision;

        /// <summary>
        /// The current Passport.
        /// </summary>
        internal readonly Maybe<Passport> CurrentPassport;

        /// <summary>
        /// The new / different Passport found by the state provider.
        /// </summary>
        internal readonly Passport NewPassport;

        /// <summary>
        /// The stateId of the Passport in question.
        /// Not every state provider might provide a stateId and therefore it is optionally.
        /// </summary>
        internal readonly Maybe<string> NewStateId;

        public IdentityConflictWithContinuation(ConflictType conflictType,Func<bool, Either<IdentityResult, IdentityConflictWithContinuation>> continueWithDecision,Maybe<Passport> currentPassport,Passport newPassport,Maybe<string> newStateId)
        {
            ConflictType = conflictType;
            ContinueWithDecision = continueWithDecision;
            CurrentPassport = currentPassport;
            NewPassport = newPassport;
            NewStateId = newStateId;   
        }
    }
}
