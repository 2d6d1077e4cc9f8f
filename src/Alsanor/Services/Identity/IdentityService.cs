/*
 * Coordinates authentication across a primary provider and a list of secondary providers, then
 * associates the resulting identities with a state provider and persists the passbook.
 * ValidateIdentities authenticates the primary provider, and ReduceIdentityProviders then
 * authenticates each secondary provider in turn through callbacks, collecting the identities they
 * return. The association itself runs on a worker thread, and every result is delivered to the
 * game on the main thread. A conflict reaches the game as an IdentityConflict whose continuation
 * feeds its decision back into the same handling.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.Lambda.Control.Monad;
using Alsanor.Lambda.Data;
using Alsanor.ThreadSafe;

namespace Alsanor.Services.Identity
{
    public class IdentityService
    {
        public string PrimaryIdentityProviderId { get { return PrimaryIdentityProvider.Id; } }

        private PrimaryIdentityProvider PrimaryIdentityProvider { get; set; }

        private List<IIdentityProvider> SecondaryIdentityProviders { get; set; }

        public IdentityResultHandler MakeGameHandleIdentityResult { get; private set; }

        private string PassbookDirectory { get; set; }

        private readonly IStateProvider stateProvider;

        private readonly PassBook passbook;

        public IdentityService(IStateProvider sP, PrimaryIdentityProvider primaryIdentityProvider, List<IIdentityProvider> secondaryIdentityProviders,IdentityResultHandler makeGameHandleIdentityResult, string passbookDirectory)
        {
            PrimaryIdentityProvider = primaryIdentityProvider;
            SecondaryIdentityProviders = secondaryIdentityProviders;
            // Wrapping the game's handler lets code on worker threads report results without
            // dispatching to the main thread itself.
            MakeGameHandleIdentityResult = delegate(Either<IdentityResult, IdentityConflict> result)
            {
                Alsanor.ThreadSafe.Scheduler.ExecuteOnMainThread(() =>
                {
                    makeGameHandleIdentityResult(result);
                });
            };
            PassbookDirectory = passbookDirectory;
            stateProvider = sP;
            passbook = PassBook.LoadPassbook(PassbookDirectory);
        }

		public void ValidateIdentities()
		{
			PrimaryIdentityProvider.Authenticate((result) =>
			{

                // A failed primary authentication is passed on as a null primary identity rather
                // than stopping the chain.
                ReduceIdentityProviders(SecondaryIdentityProviders, result.ValueOr<Identity>(null), new List<Identity>());
			});
		}

        private Unit ReduceIdentityProviders(IEnumerable<IIdentityProvider> providers, Identity primaryIdentity, List<Identity> validatedIdentities)
        {
            // Recursion ends when no providers are left. With three secondary providers this runs
            // four times, and the last call starts association with everything collected.
            if (providers.Count() == 0)
            {
                AssociateIdentities(primaryIdentity, validatedIdentities);
                return Unit.Default;
            }
            providers.First().Authenticate((result) =>
            {
                // Only identities the provider actually returned are added; an empty result is
                // skipped, and the next provider still runs.
                result.Map(r => { validatedIdentities.Add(r); return Unit.Default;});

                ReduceIdentityProviders(providers.Skip(1), primaryIdentity, validatedIdentities);
            });
            return Unit.Default;
        }

        /// <summary>
        /// Async version of the AssociateIdentityAsync binds the primary identity of the game and the secondary identities to the identitiy service
        /// </summary>
        /// <param name="primaryIdentity">The primary identity type must be Identity</param>
        /// <param name="secondaryIdentitites">A list of secondary identities each of them inheriting from IIdentity</param>
        public void AssociateIdentities(Identity primaryIdentity,List<Identity> secondaryIdentitites)
        {
            Scheduler.StartOnWorkerThread(() => {
                AssociateIdentitiesAsync(primaryIdentity, secondaryIdentitites);
            });
        }

        /// <summary>
        /// Binds the primary identity of the game and the secondary identities to the identitiy service
        /// </summary>
        /// <param name="primaryIdentity">The primary identity type must be Identity</param>
        /// <param name="secondaryIdentitites">A list of secondary identities each of them inheriting from IIdentity</param>
        public void AssociateIdentitiesAsync(Identity primaryIdentity,List<Identity> secondaryIdentitites)
        {
            var stateResult = stateProvider.AssociatePrimaryIdentity(passbook, primaryIdentity);
            
            // The passbook is written here and again inside HandleAssociationResult, around the
            // secondary associations.
            PassBook.SavePassbook(passbook, PassbookDirectory);

            MakeGameHandleIdentityResult(HandleAssociationResult(stateResult, secondaryIdentitites));
        }

        private Either<IdentityResult, IdentityConflict> HandleAssociationResult(Either<IdentityResult, IdentityConflictWithContinuation> associationResult, List<Identity> secondaryIdentitites)
        {
            // Secondary identities are associated only after the primary succeeds. Each secondary
            // conflict is reported to the game separately while the loop continues, and the
            // primary result is still returned.
            if (associationResult.IsSuccess())
            {
                PassBook.SavePassbook(passbook, PassbookDirectory);
     
                foreach (var secondaryIdentity in secondaryIdentitites)
                {
                    var secondaryResult = stateProvider.AssociateSecondaryIdentity(passbook, secondaryIdentity);
                    if (!secondaryResult.IsSuccess())
                    {
                        MakeGameHandleIdentityResult(HandleAssociationResult(secondaryResult, new List<Identity>()));
                    }
                }

                PassBook.SavePassbook(passbook, PassbookDirectory);
            }

            return associationResult.From(
                    a => Either.Success<IdentityResult, IdentityConflict>(a),
                    b => Either.Failure<IdentityResult, IdentityConflict>(new IdentityConflict(b, result => { MakeGameHandleIdentityResult(HandleAssociationResult(result, secondaryIdentitites)); }))
               );
        }
    }
}
