/*
 * Internal limits and key names for error-report metadata. The overflow key is the reserved prefix
 * followed by overflow_error. Metadata is capped at 1500 and parseable exception logs at 200.
 */
namespace Alsanor.Services.ErrorAnalytics {

	internal static class Constants {
		public const string MetaPrefix = "__SDK_EA_";
		public const string MetaKeyOverflowError = "__SDK_EA_overflow_error";
		public const int MaxMetaDataSize = 1500;
		public const int MaxParseableExceptionLogSize = 200;
		public const string UserMetaDataObjectsKey = "SerializedObjects";
	}
}
