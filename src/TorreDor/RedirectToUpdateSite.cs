/*
 * Opens the update page for this build: production builds use settings.urlPlayStore, all other
 * builds use settings.urlHockeyAndroid, and nothing is opened when the chosen URL is empty.
 */
using strange.extensions.command.impl;
using Debug = UnityEngine.Debug;

namespace TorreDor
{
    public class RedirectToUpdateSite : Command
    {
        [Inject]
        public ISettings settings { get; set; }

        public override void Execute()
        {
            string url = "";
            if (BuildEnvironmentConfig.current.buildEnvironment == BuildEnvironmentTypeId.Production)
            {
                url = settings.urlPlayStore;
            }
            else
            {
                url = (settings.urlHockeyAndroid);
            }

            if (url != "")
            {
                UnityEngine.Application.OpenURL(url);
            }
        }
    }
}
