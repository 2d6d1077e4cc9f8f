/*
 * Lets HTTP status codes be compared directly with plain integer codes.
 */
using System.Net;

namespace Alsanor.Services.Extensions
{
    /// <summary>
    /// Contains extension methods for comparing status codes with integer values.
    /// </summary>
    public static class SbsExtensionMethods
    {
        public static bool Is( this HttpStatusCode statusCode, int intCode )
        {
            return ( int ) statusCode == intCode;
        }

        /// <summary>
        /// Returns true on the first match; with no codes given, the loop never runs and the result
        /// is false.
        /// </summary>
        public static bool In( this HttpStatusCode statusCode, params int[] intCodes )
        {
            foreach( int intCode in intCodes )
                if( statusCode == ( HttpStatusCode ) intCode )
                    return true;
            return false;
        }
    }
}
