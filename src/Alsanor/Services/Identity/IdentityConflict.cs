using System;
using Alsanor.ThreadSafe;
using Alsanor.Lambda.Control.Monad;

namespace Alsanor.Services.Identity
{
    public sealed class IdentityConflict
    {
        public Action<Either<IdentityResult, IdentityConflictWithContinuation>> ContinueAssociations { get; set; }
        private readonly IdentityConflictWithContinuation _identityConflictWithContinuation;

        public ConflictType ConflictType => _identityConflictWithContinuation.ConflictType;
        public Maybe<Passport> CurrentPassport => _identityConflictWithContinuation.CurrentPassport;
        public Passport NewPassport => _identityConflictWithContinuation.NewPassport;
        public Maybe<String> NewStateId => _identityConflictWithContinuation.NewStateId;
        
        public IdentityConflict(IdentityConflictWithContinuation identityConflictWithContinuation,Action<Either<IdentityResult, IdentityConflictWithContinuation>> continueAssociations)
        {
            ContinueAssociations = continueAssociations;
            _identityConflictWithContinuation = identityConflictWithContinuation;
        }

        /// <summary>
        /// Async version of the ContinueWithAsync binds a decision - proceed with the new passport or dismiss the new passport - to the identitiy service
        /// </summary>
        /// <param name="passport">The passport for the identity.</param>
		public void ContinueWith(Passport passport)
        {
            Scheduler.StartOnWorkerThread(() => { ContinueWithAsync(passport); });
        }

        /// <summary>
        /// Binds a decision - proceed with the new passport or dismiss the new passport - to the identitiy service
        /// </summary>
        /// <param name="passport">The passport for the identity.</param>
        public void ContinueWithAsync(Passport passport)
        {
            var decision = NewPassport.Equals(passport);
            var result = _identityConflictWithContinuation.ContinueWithDecision(decision);
            ContinueAssociations(result);
        }
    }
}
