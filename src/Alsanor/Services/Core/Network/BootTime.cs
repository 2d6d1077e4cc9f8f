/*
 * Milliseconds since the device started; unlike the wall clock it cannot be set back by the
 * player, so it is recorded next to each server time.
 */
using System;

namespace Alsanor.Services.Core.Network
{
    public static class BootTime
    {
        public static long GetBootTime()
        {
            return Environment.TickCount64;
        }
    }
}
