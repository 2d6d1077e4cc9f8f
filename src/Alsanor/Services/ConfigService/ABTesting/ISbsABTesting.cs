/*
 * Exposes two read-only A/B testing strings: tracking data and test groups.
 */
namespace Alsanor.Services.ConfigService.ABTesting {

	public interface ISbsABTesting {

		string trackingData { get; }

		string abTestGroups { get; }
	}
}
