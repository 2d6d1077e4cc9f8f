/*
 * Names for the request methods as SbsNetworking and the request factory write them.
 */
namespace Alsanor.Services.Core.Network
{
    public static class SbsHttpMethod
    {
        public const HttpMethod Get = HttpMethod.GET;
        public const HttpMethod Post = HttpMethod.POST;
        public const HttpMethod Put = HttpMethod.PUT;
        public const HttpMethod Delete = HttpMethod.DELETE;
    }
}
