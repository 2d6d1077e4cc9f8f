/*
 * Process-wide flags shared by the Pitaya client and the start-up commands.
 */
namespace Pitaya.Services
{
    public static class PitayaUtils
    {
        /// <summary>
        /// Set by InitUser when loading the saved user data from disk throws; IntroMediator then
        /// shows a popup whose only action quits.
        /// </summary>
        public static bool DataError = false;
    }
}
