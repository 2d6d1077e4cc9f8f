/*
 * Command run for an identity conflict: it records the conflict in the shared UI state and, when
 * the conflict carries a new state id, asks the social identity service to fetch that conflict's
 * data.
 */
using strange.extensions.signal.impl;
using strange.extensions.command.impl;
using Alsanor.Services.Identity;
using Alsanor.Lambda.Control.Monad;

namespace TorreDor
{
	public class ResolveIdentityConflictSignal : Signal<IdentityConflict> { }
	
	public class ResolveIdentityConflict : Command
	{
		[Inject]
		public IdentityConflict identityConflict { get; set; }

		[Inject]
		public ManagedViewEventSignal managedViewEvent { get; set; }

		[Inject]
		public SyncUserSignal syncUser { get; set; }

		[Inject]
		public ISocialIdentityService socialIdentityService { get; set; }

		[Inject]
		public IUIState uiState { get; set; }

		public override void Execute()
		{
			uiState.identityConflictState.identityConflict = identityConflict;
			// A missing id becomes an empty string, so no fetch is started for it.
			string newStateId = uiState.identityConflictState.identityConflict.NewStateId.ValueOr(string.Empty);
			if (newStateId != string.Empty)
			{
				socialIdentityService.FetchIdConflictData(newStateId);
			}
		}
	}
}
