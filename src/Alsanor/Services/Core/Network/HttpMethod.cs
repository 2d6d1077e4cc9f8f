/*
 * HTTP verbs a request can use; GET is zero, so it is the default.
 */
namespace Alsanor.Services.Core.Network {

	public enum HttpMethod {
		GET,
		POST,
		PUT,
		HEAD,
		DELETE
	}
}
