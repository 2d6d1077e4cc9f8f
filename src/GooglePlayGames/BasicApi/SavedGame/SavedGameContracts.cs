/*
 * Defines the cloud-save contract. Callers open a named save and either let a
 * ConflictResolutionStrategy pick between conflicting copies or get a ConflictCallback that hands
 * both versions to an IConflictResolver. They then read or commit data against the returned
 * ISavedGameMetadata. Every asynchronous operation reports through a callback that carries a
 * status, and Delete alone returns no result.
 */
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.SavedGame
{
	/// <summary>
	/// Gets both conflicting copies, each as metadata plus its bytes, so the handler can compare
	/// them before it answers through the resolver.
	/// </summary>
	public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);

	public enum ConflictResolutionStrategy
	{
		UseLongestPlaytime = 0,
		UseOriginal = 1,
		UseUnmerged = 2,
		UseManual = 3,
		UseLastKnownGood = 4,
		UseMostRecentlySaved = 5
	}

	public interface IConflictResolver
	{
		void ChooseMetadata(ISavedGameMetadata chosenMetadata);

		/// <summary>
		/// Unlike ChooseMetadata, this also takes a metadata update and new bytes, so the answer
		/// can carry a merged result rather than keep one side as it is.
		/// </summary>
		void ResolveConflict(ISavedGameMetadata chosenMetadata, SavedGameMetadataUpdate metadataUpdate, byte[] updatedData);
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

		void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);

		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

		void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback);

		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

		void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback);

		void Delete(ISavedGameMetadata metadata);
	}

	public interface ISavedGameMetadata
	{
		bool IsOpen { get; }

		string Filename { get; }

		string Description { get; }

		string CoverImageURL { get; }

		TimeSpan TotalTimePlayed { get; }

		DateTime LastModifiedTimestamp { get; }
	}

	public enum SavedGameRequestStatus
	{
		/// <summary>
		/// Success is the only positive value and all errors are negative; zero has no name, so a
		/// default-valued status matches none of them.
		/// </summary>
		Success = 1,
		TimeoutError = -1,
		InternalError = -2,
		AuthenticationError = -3,
		BadInputError = -4
	}
}
