/*
 * Lets a response body be mapped onto a type in place: body.Deserialize<T>() is
 * JSON.Deserialize<T>(body).
 */
using Alsanor.Foundation.Json;

namespace Alsanor.CoreServices.Identity
{
    internal static class JsonStringExtensions
    {
        public static T Deserialize<T>(this string json)
        {
            return JSON.Deserialize<T>(json);
        }
    }
}
