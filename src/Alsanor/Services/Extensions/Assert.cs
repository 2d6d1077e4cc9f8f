/*
 * Provides a precondition check that throws ArgumentException with an SDK-prefixed message when
 * the condition is false.
 */
using System;

namespace Alsanor.Services.Extensions
{
    public class Assert
    {
        /// <summary>
        /// The private constructor blocks instantiation, so That can only be used statically.
        /// </summary>
        private Assert() { }

        public static void That( bool condition, string message )
        {
            if( !condition )
                throw new ArgumentException( "[SBS-SDK] Invalid Argument: " + message );
        }
    }
}
