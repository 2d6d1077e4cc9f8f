/*
 * Provides two assertion checks: Fatal throws an AssertException when the condition is false,
 * while Warning only logs that exception as a warning and returns the condition so callers can
 * branch on it.
 */
using System;
using Log = TorreDor.Log;

namespace Alsanor.Services.ErrorAnalytics
{
    public static class Assert
    {
        public class AssertException : Exception
        {
            public AssertException(string context)
                : base("ASSERTION FAILED : " + context)
            { }
        }

        public static void Fatal(bool condition, string context = "")
        {
            if (!condition)
            {
                throw new AssertException(context);
            }
        }

        public static bool Warning(bool condition, string context = "")
        {
            if (!condition)
            {
                Log.Warning(new AssertException(context));
            }
            return condition;
        }
        
    }
}
