/*
 * Holds a payload string tagged with an integer format version, both settable.
 */
namespace Alsanor.Services.Core.Data {

	public interface ISbsData {

		string Data { get; set; }

		int FormatVersion { get; set; }
	}
}
