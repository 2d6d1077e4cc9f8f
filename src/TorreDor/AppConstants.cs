/*
 * Compile-time constants for the bundle version, two path strings, and the board: six-sided cells
 * on a default 7 by 11 grid.
 */
namespace TorreDor
{
    public class AppConstants
    {
        public const string BUNDLE_VERSION = "1.1.3";

        public const string BUILD_ENVIRONMENT_CONFIG_PATH = "BuildEnvironmentConfig";

        public const string SAFE_STARTUP_FILE_NAME = "safe_startup";

        public const int FIELD_SIDES = 6;

        public const int DEFAULT_WIDTH = 7;
        public const int DEFAULT_HEIGHT = 11;
    }
}
