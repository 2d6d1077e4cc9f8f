/*
 * Facts about the build that the build writes into the Resources asset "BuildEnvironmentConfig":
 * the environment it targets, the app version and the distribution channel. current loads the
 * asset once; a blank asset keeps the defaults (unknown environment, the bundle version).
 */
using UnityEngine;

namespace TorreDor
{
    public class BuildEnvironmentConfig : UnityEngine.Object
    {
        private static BuildEnvironmentConfig _current;

        public BuildEnvironmentTypeId buildEnvironment = BuildEnvironmentTypeId.Unknown;

        public string appVersion = AppConstants.BUNDLE_VERSION;

        public string channel = "";

        public static BuildEnvironmentConfig current
        {
            get
            {
                if (_current == null)
                {
                    _current = Resources.Load<BuildEnvironmentConfig>(AppConstants.BUILD_ENVIRONMENT_CONFIG_PATH);
                }
                return _current;
            }
        }
    }
}
