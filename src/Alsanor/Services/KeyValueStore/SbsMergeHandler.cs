/*
 * Merge contracts for key-value data. A merge handler combines local and server data into one, and
 * read and write results carry an ETag; a write also reports success and the merged data.
 */
using Alsanor.Services.Core.Data;

namespace Alsanor.Services.KeyValueStore {

	public delegate ISbsData SbsMergeHandler(ISbsData myData, ISbsData serverData);

	public delegate void SbsMergeOperationHandler(SbsMergeOperation mergeOperation);

	public struct SbsReadResult {
		public ISbsData Data;
		public string ETag;
	}

	public struct SbsWriteResult {
		public bool Success;
		public ISbsData MergedSbsData;
		public string ETag;
	}
}
